// The FirstPerson_Herding scene: GameManager with its PhotonView, recorder and ini reader, spawn
// points, the parents of herders, targets and obstacles, the field, the panels, the chat and the
// lost-experimenter panel; the networked player, herder agent, target and obstacle prefabs.
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Wires GameManager by hand, as a scene file would. Prefabs are passed as names, which works
    /// because Prefab registers each one in PhotonNetwork.Prefabs under that name for
    /// PhotonNetwork.Instantiate to find.
    /// </summary>
    static void FirstPersonHerding()
    {
        GameObject managerObject = Make("GameManager");
        var manager = managerObject.AddComponent<GameManager>();
        managerObject.AddComponent<PhotonView>();
        managerObject.AddComponent<DataRecorder>();
        managerObject.AddComponent<iniDataReader>();

        manager.playerPrefabLocation = PlayerPrefab().name;
        manager.herderAgentPrefab = HerderAgentPrefab(true).name;
        manager.targetPrefab = TargetPrefab(true).name;
        manager.obstaclePrefab = ObstaclePrefab(true).name;
        // Four spawn points in a row near the near wall: x = -60 + 8i gives -60, -52, -44 and -36
        // at z = -45, inside the walls at x ±76 and z ±51.
        manager.spawnPoints = new Transform[4];
        for (int i = 0; i < manager.spawnPoints.Length; i++)
        {
            manager.spawnPoints[i] = Make("SpawnPoint" + i).transform;
            manager.spawnPoints[i].position = new Vector3(-60 + 8 * i, 1, -45);
        }
        manager.herders = Make("Herders");
        manager.targetHerd = Make("TargetHerd");
        manager.Obstacles = Make("Obstacles");
        // Field also builds the walls and hands back the containment area's transform, so the
        // manager's containment zone is the 20 by 20 trigger box at the origin.
        manager.containmentZone = Field();
        manager.birdsEyeCamera = BirdsEyeCamera();

        Transform canvas = Make("Canvas").transform;
        // The false third argument makes the panel inactive from the start; the reset,
        // session-over, instruction and lost-experimenter panels start hidden the same way.
        manager.newSessionPanel = Make("NewSessionPanel", canvas, false);
        manager.numberOfTrialsText = Make<Text>("NumberOfTrialsText", manager.newSessionPanel.transform);
        manager.startSessionButton = Make<Button>("StartSessionButton", manager.newSessionPanel.transform);
        // Hidden at first, and Commands.Find only returns active components, so a click command on
        // it fails until it is shown.
        manager.startSessionButton.gameObject.SetActive(false);
        manager.startSessionButton.onClick.AddListener(manager.OnStartSession);
        manager.resetPanel = Make("ResetPanel", canvas, false);
        manager.sessionOverPanel = Make("SessionOverPanel", canvas, false);
        manager.ControlInstructions = Make("ControlInstructions", canvas, false);

        GameObject chatObject = Make("ChatController");
        chatObject.AddComponent<PhotonView>();
        var chat = chatObject.AddComponent<ChatController>();
        chat.chatHistoryText = Make<Text>("ChatHistoryText", canvas);
        chat.chatInput = Make<TMP_InputField>("ChatInput", canvas);
        // The input's text component is a TextMeshProUGUI label, which is what lets the cast in
        // the submit listener below hold.
        chat.chatInput.textComponent = Label("ChatInputText", chat.chatInput.transform);
        chat.chatSubmitButton = Make<Button>("ChatSubmitButton", canvas);
        chat.chatSubmitButton.onClick.AddListener(() => chat.OnChatSubmit((TextMeshProUGUI)chat.chatInput.textComponent));

        GameObject lostObject = Make("LostExperimenterController");
        lostObject.AddComponent<PhotonView>();
        var lost = lostObject.AddComponent<LostExperimenterController>();
        lost.lostExperimenterPanel = Make("LostExperimenterPanel", canvas, false);
        Make<Button>("ExitButton", lost.lostExperimenterPanel.transform).onClick.AddListener(lost.OnExitButtonClicked);
    }

    /// <summary>The first-person player: body, PlayerController with its camera, PhotonView.</summary>
    static GameObject PlayerPrefab()
    {
        GameObject player = Prefab("Player", true);
        // On the herder layer, so the herder mask of FieldOfView picks up human players as it does
        // herder agents.
        player.layer = HerderLayer;
        player.AddComponent<Rigidbody>().useGravity = false;
        player.AddComponent<SphereCollider>();
        var controller = player.AddComponent<PlayerController>();
        controller.playerCamera = Make<Camera>("PlayerCamera", player.transform);
        controller.playerCamera.transform.localPosition = new Vector3(0, 0.7f, 0);
        controller.playerCamera.gameObject.SetActive(false);
        return player;
    }
}
