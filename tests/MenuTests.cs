/*
 * Drives the login menu and lobby through Photon. Each test starts a fresh Menu scene; Host.Login
 * types the name and room and presses the button. Widgets are read through Host.Text, which gives
 * a kind and state such as "button (not interactable)" or "text \"...\"", or null once the widget
 * is gone. The participant flag switches the same screens between experimenter and participant
 * behaviour.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void LoginTurnsOnOnceConnectedAndANameOfFourCharactersBecomesTheNickname()
    {
        Host.Start("Menu");
        Host.Run("wait 0.02");
        // At 0.02 s the client is not yet connected, so login stays disabled; after 0.1 s more it
        // turns on.
        Assert.Equal("button (not interactable)", Host.Text("LoginButton"));
        Host.Run("wait 0.1", "type NameInput abc");
        Assert.Equal("button", Host.Text("LoginButton"));
        // A three-letter name brings up an error and is not taken as the nickname.
        Assert.Equal("text \"player name must be a minimum of 4 characters\"", Host.Text("ErrorText"));
        Assert.Equal("", PhotonNetwork.NickName);
        Host.Run("type NameInput abcd");
        Assert.Equal("abcd", PhotonNetwork.NickName);
        Assert.Equal("text \"\"", Host.Text("ErrorText"));
    }

    [Fact]
    public void CreatedRoomShowsTheLobbyWithPlayerRegionAndIniFilesAndLeaveReturnsToLogin()
    {
        Host.Login("abcd", "lab", "CreateButton");
        Assert.Equal("text \"abcd [local]\"", Host.Text("ExperimenterNameText"));
        // Each player line ends in a newline, so a list with one player ends with one newline.
        Assert.Equal("text \"abcd [local]\n\"", Host.Text("PlayerListText"));
        // These are the CSV files Host.Fresh copied from the repo's iniData.
        Assert.Equal(new[] { "iniSimExperimentA.csv", "iniSimExperimentB.csv" },
            Commands.Find<Dropdown>("IniFileDropdown").options.Select(o => o.text).OrderBy(t => t));
        Assert.Equal("button", Host.Text("PlayButton"));

        Host.Run("click ExitButton", "wait 0.1");
        // Null means the lobby's Play button no longer exists after leaving.
        Assert.Null(Host.Text("PlayButton"));
        Assert.NotNull(Host.Text("LoginButton"));
        Assert.Null(PhotonNetwork.CurrentRoom);
    }

    [Fact]
    public void JoiningAnUnknownRoomCreatesItForTheExperimenterAndIsRefusedForAParticipant()
    {
        Host.Login("abcd", "lab", "LoginButton");
        Assert.Equal("lab", PhotonNetwork.CurrentRoom.Name);
        Assert.True(PhotonNetwork.IsMasterClient);

        // A second Login starts a fresh engine, so this participant meets the same unknown room
        // with no state left from the first login.
        Host.Login("abcd", "lab", "LoginButton", participant: true);
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.Equal("text \"invalid room name/code, check and try again\"", Host.Text("ErrorText"));
    }

    [Fact]
    public void AParticipantInAnExperimentersRoomWaits()
    {
        // "remote expr create lab" makes a remote experimenter named expr open lab before the
        // participant logs in.
        Host.Login("5000", "lab", "LoginButton", participant: true, "remote expr create lab");
        Assert.Equal("text \"expr [local]\"", Host.Text("ExperimenterNameText"));
        Assert.Equal("text \"expr [local]\n5000 [local]\n\"", Host.Text("PlayerListText"));
        Assert.Equal("text \"Experimenter will start game...please wait\"", Host.Text("IniFileText"));
        Assert.Equal("button (not interactable)", Host.Text("PlayButton"));
        Assert.EndsWith("(disabled)", Host.Text("IniFileDropdown"));
    }

    [Fact]
    public void PlayHandsTheSessionAndIniFileOnAndLoadsTheExperiment()
    {
        Host.Login("abcd", "lab", "CreateButton");
        string chosen = Commands.Find<Dropdown>("IniFileDropdown").options[1].text;
        // a player who joins the lobby after the choice leaves it as it is
        Host.Run("select IniFileDropdown 1", "remote 5001 join", "remote 5001 rpc MenuController UpdateLobbyUI", "click PlayButton", "wait 0.1");
        // The session string joins "session" with the experimenter's name and the joined player's
        // name, each followed by an underscore: "abcd" and "5001" give sessionabcd_5001_.
        Assert.Equal("sessionabcd_5001_", NetworkManager.instance.sessionString);
        Assert.Equal(chosen, NetworkManager.instance.iniFileName);
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
        Assert.Equal("text \"Number of Trials = 4\"", Host.Text("NumberOfTrialsText"));
    }
}
