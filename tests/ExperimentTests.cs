/*
 * Drives the FirstPerson_Herding experiment end to end through the host's scripted input.
 * StartExperiment writes a two-trial ini file into a fresh data folder and logs in from the Menu
 * scene. It then runs any remote-player commands while still in the room, picks that ini in the
 * dropdown and presses Play. The tests click, press keys, move the mouse and wait in simulated
 * time. They check spawn points, panel visibility, player motion, chat text, completion codes and
 * the CSV files under OutData/ExperimentData. The last two tests log in through Host.Login
 * instead, to play out a remote experimenter or participant.
 */
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

/// <summary>FirstPerson_Herding reached through the Menu, as a user goes.</summary>
public class ExperimentTests
{
    /// <summary>
    /// Sixteen model values are appended to each trial row; the session test expects the first,
    /// 6.5, as the DMP controller's offSet.
    /// </summary>
    const string Model = "6.5,20.0,3.5,45.0,0.1,0.4,175.0,1.25,0.05,0.6,50.0,1.25,0.05,50.0,1.25,0.05";

    /// <summary>Logs in as 4096 with an ini of two trials (a player, an agent, two targets, an obstacle) and starts the experiment.</summary>
    static void StartExperiment(params string[] inRoom)
    {
        // The file goes into the iniData subfolder of the folder Host.Fresh gives; the first line
        // is a header and each following line is one trial.
        File.WriteAllText(Path.Combine(Host.Fresh(), "iniData", "iniTwoTrials.csv"), "header\n"
            + "1,1,60,1,1,2,1,0,-45,0,30,0,270,15,10,20,20,-40,-30," + Model + "\n"
            + "2,2,60,1,1,2,1,0,-45,0,30,0,270,10,15,-15,20,-40,-30," + Model + "\n");
        Engine.LoadScene("Menu");
        // The inRoom commands run after the room is created and before the ini is chosen, so
        // remote players are already present when Play is pressed.
        Host.Run("wait 0.1", "type NameInput 4096", "type RoomInput lab", "click CreateButton", "wait 0.1");
        Host.Run(inRoom);
        // The index is looked up by file name, so the choice does not depend on where the file
        // sorts among the options.
        int ini = UnityEngine.Object.FindObjectOfType<MenuController>().iniFileNameDropdown.options.FindIndex(o => o.text == "iniTwoTrials.csv");
        Host.Run("select IniFileDropdown " + ini, "click PlayButton", "wait 0.1");
    }

    /// <summary>
    /// GameObject.Find skips objects that are not active in the hierarchy, so this tells whether
    /// the named object is showing.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;

    [Fact]
    public void SessionRunsBothTrialsToContainmentRecordsThemAndEndsWithTheThankYouCode()
    {
        // the ini file and the CSVs keep dot decimals whatever the machine's culture
        using var decimalComma = new DecimalComma();
        StartExperiment();
        Assert.Equal("text \"Number of Trials = 2\"", Host.Text("NumberOfTrialsText"));
        PlayerController player = GameObject.Find("Herders").GetComponentInChildren<PlayerController>();
        Assert.Equal(GameObject.Find("SpawnPoint0").transform.position, player.transform.position);

        // Starting the session swaps the new-session panel for the reset panel; 2 seconds later
        // the player is active and the controls are shown.
        Host.Run("click StartSessionButton", "wait 0.1");
        Assert.True(Active("ResetPanel") && !Active("NewSessionPanel"));
        Assert.Single(GameObject.Find("Obstacles").GetComponentsInChildren<ObstacleController>());
        Host.Run("wait 2");
        Assert.True(player.active && Active("ControlInstructions"));
        Assert.Equal(6.5f, UnityEngine.Object.FindObjectOfType<Herder_DMPController>().modelSettings.offSet);
        // Both trials must reach containment within the 300 limit; the completion code appears
        // shortly after the session-over panel.
        Host.RunUntil(() => Active("SessionOverPanel"), 300);
        Host.RunUntil(() => Host.Text("CompletedCodeText") != null, 5);
        Assert.Equal("text \"1000\"", Host.Text("CompletedCodeText"));

        // One file is written per trial, and sorting by name puts trial 01 first.
        string[] files = Directory.GetFiles(Path.Combine(Application.dataPath, "OutData", "ExperimentData")).OrderBy(f => f).ToArray();
        Assert.Equal(2, files.Length);
        Assert.Contains("FirstPersonHerding_session4096__trialIdentifier01", files[0]);
        Assert.StartsWith("p0x,p0y,p0z,p0xq,p0yq,p0zq,p0wq,hA0x,hA0y,hA0z,hA0xq,hA0yq,hA0zq,hA0wq,t0x,", File.ReadLines(files[0]).First());
        Assert.EndsWith("t1ct,t1run,ob0x,ob0y,ob0z,cZxpos,cZy,cZz,time", File.ReadLines(files[1]).First());
        Assert.Equal(45, File.ReadLines(files[1]).Last().Split(',').Length);
    }

    [Fact]
    public void ActivePlayerWalksWithKeysTurnsWithTheMouseAndGoesHomeWhenTheTrialEnds()
    {
        StartExperiment();
        PlayerController player = GameObject.Find("Herders").GetComponentInChildren<PlayerController>();
        Host.Run("key W 1", "mouse 1 0.2");
        // Before the session starts, keys and mouse leave the player at its spawn point and
        // heading.
        Assert.Equal(GameObject.Find("SpawnPoint0").transform.position, player.transform.position);
        Assert.Equal(GameObject.Find("SpawnPoint0").transform.rotation, player.transform.rotation);

        Host.Run("click StartSessionButton", "wait 2.1");
        // After the 2-second lead-in, the lone player stands at (0, 1, -45) with its camera on and
        // the cursor locked.
        Assert.Equal(new Vector3(0, 1, -45), player.transform.position);
        Assert.True(player.playerCamera.gameObject.activeInHierarchy);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Host.Run("key W 1");
        // Holding W for 1 second moves the player from z = -45 to about -40, 5 units.
        Assert.Equal(-40, player.transform.position.z, 1);
        Host.Run("mouse 1 0.2");
        Assert.Equal(50, player.transform.eulerAngles.y, 1);

        Host.RunUntil(() => Active("ResetPanel"), 300);
        // When the trial ends, the player returns to spawn, the camera goes off and the cursor
        // unlocks.
        Assert.Equal(GameObject.Find("SpawnPoint0").transform.position, player.transform.position);
        Assert.False(player.playerCamera.gameObject.activeInHierarchy);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void HerderPlayerControllerMovesOnceActive()
    {
        Host.Fresh();
        Herder_PlayerController herder = null;
        Engine.Build(() =>
        {
            herder = new GameObject("Herder").AddComponent<Herder_PlayerController>();
            herder.gameObject.AddComponent<Rigidbody>();
        });
        Host.Run("key D 0.5");
        // While inactive, the herder ignores key input.
        Assert.Equal(Vector3.zero, herder.transform.position);
        herder.active = true;
        Host.Run("key D 1", "mouse 2 0.2");
        // Once active, 1 second of D moves it 5 units in x, and a 2-unit mouse move over 0.2 s
        // turns it 20 degrees.
        Assert.Equal(5, herder.transform.position.x, 1);
        Assert.Equal(20, herder.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void ChatShowsMessagesByNameAndAPlayerWhoLeaves()
    {
        StartExperiment("remote bob join");
        Host.Run("type ChatInput hello all", "click ChatSubmitButton", "remote bob rpc ChatController SendChat hi", "remote bob leave", "wait 0.1");
        // Each history line starts with a newline: the local message under the login name, the
        // remote chat, and bob's departure.
        Assert.Equal("text \"\n4096: hello all\nbob: hi\nbob: DISCONNECTED\"", Host.Text("ChatHistoryText"));
        Assert.Equal("input \"\"", Host.Text("ChatInput"));
    }

    [Fact]
    public void ParticipantSeesTheLostExperimenterPanelAndExitsToThankYou()
    {
        // The participant logs in as 5000 while a remote experimenter creates room lab, and the
        // experimenter then moves everyone to the herding scene.
        Host.Login("5000", "lab", "LoginButton", participant: true, "remote expr create lab");
        Host.Run("remote expr rpc NetworkManager ChangeScene FirstPerson_Herding", "wait 0.1", "remote expr rpc GameManager ImInGame", "wait 0.1");
        Assert.Equal(GameObject.Find("SpawnPoint1").transform.position, GameObject.Find("Herders").GetComponentInChildren<PlayerController>().transform.position);
        Assert.False(Active("LostExperimenterPanel"));

        Host.Run("remote expr leave", "wait 0.1");
        // The panel appears only once the experimenter has left.
        Assert.True(Active("LostExperimenterPanel"));
        Host.Run("click ExitButton", "wait 0.1");
        // Exiting this way gives code 1388, where a finished session gives 1000.
        Assert.Equal("text \"1388\"", Host.Text("CompletedCodeText"));
    }

    [Fact]
    public void SessionWithARemoteParticipantRecordsBothPlayersAndEndsTheTrialOnContainment()
    {
        Host.Login("4096", "lab", "CreateButton");
        Host.Run("remote 5001 join", "remote 5001 rpc MenuController UpdateLobbyUI", "click PlayButton", "wait 0.1", "remote 5001 rpc GameManager ImInGame", "remote 5001 call GameManager SpawnPlayer");
        // players holds the local host first and the remote participant second.
        PlayerController local = GameManager.instance.players[0], remote = GameManager.instance.players[1];
        Assert.Equal(GameObject.Find("SpawnPoint1").transform.position, remote.transform.position);
        Assert.False(remote.photonView.IsMine);

        Host.Run("click StartSessionButton", "wait 2.1", "key W 1");
        Assert.Equal(-40, local.transform.position.z, 1);
        // The remote player starts at (5, 1, -45) and does not move on local keys; the lone player
        // in the earlier test started at (0, 1, -45).
        Assert.Equal(new Vector3(5, 1, -45), remote.transform.position);
        Host.RunUntil(() => Active("ResetPanel"), 300);

        string file = Directory.GetFiles(Path.Combine(Application.dataPath, "OutData", "ExperimentData")).OrderBy(f => f).First();
        Assert.Contains("FirstPersonHerding_session4096_5001__trialIdentifier01", file);
        Assert.StartsWith("p0x,p0y,p0z,p0xq,p0yq,p0zq,p0wq,p1x,p1y,p1z,", File.ReadLines(file).First());
        // The first data row puts player 0 at (-5, 1, -45) and player 1 at (5, 1, -45), both with
        // identity rotation (0, 0, 0, 1).
        Assert.StartsWith("-5,1,-45,0,0,0,1,5,1,-45,", File.ReadLines(file).Skip(1).First());
    }
}
