/*
 * Controls a networked first-person herder avatar. An Initialize RPC registers the avatar with
 * GameManager and records its home pose. Later RPCs switch it between active play and that home
 * pose on every client. Only the owning client moves the body, swaps cameras and locks the cursor,
 * and while the avatar is active the owner steers it with mouse yaw and WASD.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class PlayerController : MonoBehaviourPunCallbacks, IPunObservable
{
    [HideInInspector]
    public int id;

    private Rigidbody rb;
    private Transform tr;

    [Header("Movement Parameters")]
    public float movementSpeed = 5.0f;
    public float rotationSpeed = 5.0f;
    private Vector3 homePosition;
    private Quaternion homeRotation;

    [Header("Components")]
    public Camera playerCamera;  
    public bool active;

    
    [PunRPC]
    public void Initialize(Player player)
    {
        active = false;
        id = player.ActorNumber;

        // Photon actor numbers start at 1, so actor 1 fills slot 0 of the players array.
        GameManager.instance.players[id - 1] = this;

        // Requires a scene object named Herders, because Find returns null otherwise.
        GameObject parentPlayers = GameObject.Find("Herders");
        transform.parent = parentPlayers.transform;
        

        homePosition = this.gameObject.transform.position;
        homeRotation = this.gameObject.transform.rotation;
        tr = this.gameObject.transform;
        rb = this.gameObject.GetComponent<Rigidbody>();

        if (!photonView.IsMine)
        {
            // Remote copies are made kinematic, so physics is simulated only on the owner.
            rb.isKinematic = true;
        }

    }

    [PunRPC]
    void ActivatePlayer(Vector3 pos, Quaternion rot)
    {
        // The flag is set on every client before the ownership check, so all copies agree on the
        // state.
        active = true;

        if (!photonView.IsMine)
        {
            return;
        }

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        tr.position = pos;
        tr.rotation = rot;

        GameManager.instance.birdsEyeCamera.enabled = false;
        playerCamera.gameObject.SetActive(true);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    [PunRPC]
    void DeactivatePlayer()
    {
        active = false;

        if (!photonView.IsMine)
        {
            return;
        }
        playerCamera.gameObject.SetActive(false);
        GameManager.instance.birdsEyeCamera.enabled = true;     

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        tr.position = homePosition;
        tr.rotation = homeRotation;
        
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    void Update()
    {
        if (photonView.IsMine && active)
        {
            Move();
        }
    }

    void Move()
    {
        // Velocities are cleared each frame so collisions cannot push the body. Motion comes only
        // from the direct position change below.
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        tr.Rotate(0, Input.GetAxis("Mouse X") * rotationSpeed, 0);
        Vector3 newPosition = Vector3.zero;
        // W takes priority over S, and D over A, when both keys of a pair are held.
        if (Input.GetKey(KeyCode.W))
        {
            newPosition += transform.forward;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            newPosition += transform.forward * -1f;
        }
        if (Input.GetKey(KeyCode.D))
        {
            newPosition += transform.right;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            newPosition += transform.right * -1f;
        }
        // Normalizing keeps diagonal moves at the same speed. W plus D has length about 1.41,
        // which is scaled to 1 and then moved at 5 units per second by default.
        tr.localPosition += newPosition.normalized * movementSpeed * Time.deltaTime;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }
}
