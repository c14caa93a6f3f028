/*
 * Keeps one Photon connection object alive across scene loads and wraps room creation, room
 * joining and a scene-change RPC that the menu calls.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class NetworkManager : MonoBehaviourPunCallbacks
{
    [Header("Components")]
    public PhotonView photonView;

    public string sessionString;
    public string iniFileName;

    public static NetworkManager instance;

    void Awake()
    {
        // Any later copy deactivates itself, so the existing instance and its DontDestroyOnLoad
        // object stay in charge.
        if(instance != null && instance != this)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        PhotonNetwork.ConnectUsingSettings();
        Debug.Log("Send Rate: " + PhotonNetwork.SendRate.ToString());
        Debug.Log("Serializaton Rate: " + PhotonNetwork.SerializationRate.ToString());
    }

    public void CreateRoom(string roomName)
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = 10;
        PhotonNetwork.CreateRoom(roomName, roomOptions);
        Debug.Log("Region: " + PhotonNetwork.CloudRegion);
    }

    public void JoinRoom(string roomName)
    {
        PhotonNetwork.JoinRoom(roomName);
        Debug.Log("Region: " + PhotonNetwork.CloudRegion);
    }

    [PunRPC]
    public void ChangeScene(string sceneName)
    {
        // Runs on every client that receives the RPC, and each one loads the named scene through
        // PhotonNetwork.LoadLevel.
        PhotonNetwork.LoadLevel(sceneName);
    }
}
