/*
 * Shows the participant's completion code, taken from the local player's nickname, on the end
 * screen. Disconnecting waits for Photon to close the connection before quitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using TMPro;

public class ThankYouController : MonoBehaviour
{
    public TextMeshProUGUI completedExperimentCodeText;
    // Start is called before the first frame update
    void Start()
    {
         // The nickname must be a decimal integer for int.Parse.
         completedExperimentCodeText.text = GetPlayerExperimentCompletedCode(int.Parse(PhotonNetwork.LocalPlayer.NickName));
    }

    void DisconnectPlayer()
    {
        StartCoroutine(DisconnectAndLoad());
    }

    IEnumerator DisconnectAndLoad()
    {
        PhotonNetwork.Disconnect();
        while (PhotonNetwork.IsConnected)
        {
            yield return null;
        }

        Application.Quit();
    }   

    string GetPlayerExperimentCompletedCode(int playerCode)
    {
        // The "x" format gives lowercase hexadecimal: 4096 becomes 1000.
        return playerCode.ToString("x");
    }
}
