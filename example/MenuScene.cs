// The Menu scene: NetworkManager (kept across scenes) and MenuController with their PhotonViews,
// the login and lobby screens and their wiring.
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Set by Register before any scene is built; Menu reads it, so the participant build turns
    /// ExperimenterVersion off.
    /// </summary>
    static bool participantBuild;

    static void Menu()
    {
        GameObject network = Make("NetworkManager");
        var networkManager = network.AddComponent<NetworkManager>();
        // The PhotonView goes into the manager's own field as well as onto the object, as an
        // inspector reference would; MenuController gets its phView the same way.
        networkManager.photonView = network.AddComponent<PhotonView>();

        GameObject menu = Make("MenuController");
        var controller = menu.AddComponent<MenuController>();
        controller.phView = menu.AddComponent<PhotonView>();
        controller.ExperimenterVersion = !participantBuild;

        Transform canvas = Make("Canvas").transform;
        // The assignment inside the expression stores the screen on the controller and keeps its
        // transform as the parent of the login controls.
        Transform login = (controller.loginScreen = Make("LoginScreen", canvas)).transform;
        var nameInput = Make<TMP_InputField>("NameInput", login);
        var roomInput = Make<TMP_InputField>("RoomInput", login);
        controller.loginButton = Make<Button>("LoginButton", login);
        var createButton = Make<Button>("CreateButton", login);
        controller.errorText = Make<Text>("ErrorText", login);

        // The lobby starts inactive, so only the login screen shows at first.
        Transform lobby = (controller.lobbyScreen = Make("LobbyScreen", canvas, false)).transform;
        controller.experimenterNameText = Label("ExperimenterNameText", lobby);
        controller.playerListText = Label("PlayerListText", lobby);
        controller.iniFileNameDropdown = Make<Dropdown>("IniFileDropdown", lobby);
        controller.iniFileText = Make<Text>("IniFileText", lobby);
        controller.playButton = Make<Button>("PlayButton", lobby);
        controller.exitButton = Make<Button>("ExitButton", lobby);

        // The listener discards the new text and passes the whole input field; login and create
        // likewise pass the room input rather than its text.
        nameInput.onValueChanged.AddListener(_ => controller.OnPlayerNameUpdate(nameInput));
        controller.loginButton.onClick.AddListener(() => controller.OnLoginButtonClicked(roomInput));
        createButton.onClick.AddListener(() => controller.OnCreateRoomButtonClicked(roomInput));
        controller.exitButton.onClick.AddListener(controller.OnLeaveLobbyButton);
        controller.playButton.onClick.AddListener(controller.OnPlayGameButton);
    }
}
