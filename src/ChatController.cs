/*
 * Sends each chat line to every player in the room through an RPC on this object's PhotonView, and
 * every client appends the received line to its own history text.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Realtime;

public class ChatController : MonoBehaviourPunCallbacks
{
    private PhotonView phView;
    public Text chatHistoryText;
    public TMP_InputField chatInput;
    public Button chatSubmitButton;

	private void Start()
	{
		phView = GetComponent<PhotonView>();
    }

	public void OnChatSubmit(TextMeshProUGUI messageIn)
	{
		phView.RPC("SendChat", RpcTarget.All, PhotonNetwork.LocalPlayer, messageIn.text);
		chatInput.text = "";
	}

	[PunRPC]
	private void SendChat(Player sender, string message)
	{
		chatHistoryText.text = chatHistoryText.text + '\n' + sender.NickName + ": " + message;
	}

	public override void OnPlayerLeftRoom(Player otherPlayer)
	{
		// This runs locally only, so each client adds its own departure line without any RPC.
		SendChat(otherPlayer, "DISCONNECTED");
	}
}
