/*
 * Every frame, in the editor as well, shows a red warning in Description when the Photon server
 * settings have no Chat AppId, and clears the text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;


namespace Photon.Chat.Demo
{
    /// <summary>Basic check that a Chat AppId is set.</summary>
    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;

        public bool WizardOpenedOnce;


        public void Update()
        {
            string text = string.Empty;
            if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
            {
                text = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }
            
            Description.text = text;
        }
    }
}
