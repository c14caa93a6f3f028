/*
 * Drives the login and lobby menus of a Photon session. Logging in stays disabled until the master
 * server is reached, and the entered room code goes to NetworkManager to join a room or, in the
 * experimenter build, to create one. Joining broadcasts UpdateLobbyUI, so every client rebuilds
 * the player list and a session string from the nicknames. Only the master client can pick a .csv
 * settings file and start the game. Starting stores both values on NetworkManager and tells all
 * clients to load the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;
using Photon.Realtime;
using System.Collections.Generic;
using System.IO;

public class MenuController : MonoBehaviourPunCallbacks
{
    [Header("Compile AS:")]
    public bool ExperimenterVersion = true;

    [Header("Menu Screens")]
    public GameObject loginScreen;
    public GameObject lobbyScreen;

    [Header("Login Screen")]
    public Button loginButton;
    public Text errorText;
    public int minPlayerNameLength = 4;
    private string sessionText = "session";
    private string roomCode = "";

    [Header("Lobby Screen")]
    public TextMeshProUGUI experimenterNameText;
    public TextMeshProUGUI playerListText;
    public Button playButton;
    public Button exitButton;
    public Dropdown iniFileNameDropdown;
    public Text iniFileText;

    [Header("Components")]
    public PhotonView phView;

    void Start()
    {
        // Kept off until OnConnectedToMaster, because joining or creating a room needs the
        // master-server connection.
        loginButton.interactable = false;
    }

    public override void OnConnectedToMaster()
    {
        loginButton.interactable = true;
    }

    void SetScreen(GameObject screen)
    {
        // Hides both screens before showing the requested one, so only one screen is visible at a
        // time.
        loginScreen.SetActive(false);
        lobbyScreen.SetActive(false);
        screen.SetActive(true);
    }

    public void OnPlayerNameUpdate(TMP_InputField playerNameInput)
    {
        // A name shorter than minPlayerNameLength (4 by default) keeps the previous nickname and
        // only shows the error. For example, "abc" is rejected and "abcd" is accepted.
        if(playerNameInput.text.Length >= minPlayerNameLength)
        {
            PhotonNetwork.NickName = playerNameInput.text;
            errorText.text = null;
        }
        else
        {
            errorText.text = "player name must be a minimum of " + minPlayerNameLength.ToString() + " characters";
        }
    }

    public void OnCreateRoomButtonClicked(TMP_InputField roomNameInput)
    {
        roomCode = roomNameInput.text;

        NetworkManager.instance.CreateRoom(roomCode);
    }

    public void OnLoginButtonClicked(TMP_InputField roomNameInput)
    {
        // Stored so that OnJoinRoomFailed can create a room with the same code when the join fails
        // in the experimenter build.
        roomCode = roomNameInput.text;

        NetworkManager.instance.JoinRoom(roomCode);
    }

    public override void OnJoinedRoom()
    {
        SetScreen(lobbyScreen);

        // The RPC runs on every client in the room, this one included, so existing members also
        // refresh when someone joins.
        photonView.RPC("UpdateLobbyUI", RpcTarget.All);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        if(ExperimenterVersion == true) // if this is experimenter version, then create a new room with name. join should fail since room doesn't exit.
        {
            NetworkManager.instance.CreateRoom(roomCode);
        }
        else
        {
            errorText.text = "invalid room name/code, check and try again";
        }
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // Runs locally on each remaining client, so no RPC is needed. If the master client
        // changed, the new one gets the enabled controls on this refresh.
        UpdateLobbyUI();
    }

    [PunRPC]
    public void UpdateLobbyUI()
    {
        experimenterNameText.text = "";
        playerListText.text = "";
        sessionText = "session";

        foreach (KeyValuePair<int, Player> player in PhotonNetwork.CurrentRoom.Players)
        {
            if(player.Value.IsMasterClient == true)
            {
                experimenterNameText.text = player.Value.NickName + " [" + PhotonNetwork.CloudRegion + "]";
                playerListText.text += player.Value.NickName + " [" + PhotonNetwork.CloudRegion + "]" + "\n";
            }
            else
            {
                playerListText.text += player.Value.NickName + " [" + PhotonNetwork.CloudRegion + "]" + "\n";
            }

            // Appends each nickname and an underscore in dictionary order. With players abcd and
            // wxyz the result is sessionabcd_wxyz_.
            sessionText += player.Value.NickName + "_";
        }

        if(PhotonNetwork.IsMasterClient == true)
        {
            
            if(PhotonNetwork.PlayerList.Length > 0)
            {
                playButton.interactable = true;
            }
            else
            {
                playButton.interactable = false;
            }
            exitButton.interactable = true;
            // Rebuilding the dropdown clears its options, so the current index is saved and
            // restored to keep the experimenter's choice across lobby refreshes.
            int iniFileIndex = iniFileNameDropdown.value;
            GetIniFileNamesForDropdown();
            iniFileNameDropdown.value = iniFileIndex;
        }
        else
        {
            playButton.interactable = false;
            exitButton.interactable = false;
            iniFileNameDropdown.enabled = false;
            iniFileText.text = "Experimenter will start game...please wait";
        }
    }

    public void OnLeaveLobbyButton()
    {
        PhotonNetwork.LeaveRoom();
        SetScreen(loginScreen);
    }

    public void OnPlayGameButton()
    {
        // send selected scene string (to load) to all using RPC command from NetworkManager. It detects scene change and loads
        NetworkManager.instance.sessionString = sessionText;
        NetworkManager.instance.iniFileName = iniFileNameDropdown.options[iniFileNameDropdown.value].text;
        // Only the scene name travels in the RPC. sessionString and iniFileName are set on this
        // client's NetworkManager alone.
        NetworkManager.instance.photonView.RPC("ChangeScene", RpcTarget.All, "FirstPerson_Herding");
    }

    public void GetIniFileNamesForDropdown()
    {
        List<Dropdown.OptionData> iniFileNameOptions = new List<Dropdown.OptionData>();
        DirectoryInfo iniFilesDirInfo = new DirectoryInfo(Application.dataPath + "/iniData/");
        // Lists the .csv files in the iniData folder under the data path. GetFiles throws if that
        // folder does not exist.
        FileInfo[] iniFileInfoArray = iniFilesDirInfo.GetFiles("*.csv");

        iniFileNameDropdown.ClearOptions();
        foreach(FileInfo fileInfo in iniFileInfoArray)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData();
            optionData.text = fileInfo.Name;
            iniFileNameOptions.Add(optionData);
        }

        iniFileNameDropdown.AddOptions(iniFileNameOptions);
    }
}
