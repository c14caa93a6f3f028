using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class LostExperimenterController : MonoBehaviourPunCallbacks
{
    public GameObject lostExperimenterPanel; // UI panel for lost experimenter popup

    // Callback when the master client leaves and is switched
    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        // Pop up a panel informing non-master clients that the experimenter left
        lostExperimenterPanel.SetActive(true);
    }

    // Method for the exit button to change to the ThankYou_Scene
    public void OnExitButtonClicked()
    {
        // Send an RPC to all clients to load the ThankYou_Scene
        photonView.RPC("ExitToThankYouScene", RpcTarget.All);
    }

    // RPC method to load the ThankYou_Scene
    [PunRPC]
    private void ExitToThankYouScene()
    {
        NetworkManager.instance.ChangeScene("ThankYou_Scene");
    }
}
