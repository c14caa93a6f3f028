/*
 * Turns the player camera each frame toward the target held by the Herder_DMPController on the
 * same object, using a damped second-order yaw rule in degrees.
 */
using UnityEngine;

public class Herder_Head_DMPController : MonoBehaviour
{
    public Camera playerCamera;
    public GameObject HMD;

    //DMP variables
    public float b = 1.0f;
    public float kg = 1.0f;

    //Target
    public Transform currentTarget;

    private float aDx;

    public void Start()
    {
        currentTarget = null;
    }

    private void Update()
    {
        currentTarget = GetComponent<Herder_DMPController>().currentTarget;

        if (currentTarget == null) { return; }

        float g_phi = Vector3.SignedAngle(currentTarget.position - this.transform.position, playerCamera.transform.forward, Vector3.up);
        float myAngle = transform.eulerAngles.y - g_phi;
        Debug.Log(g_phi.ToString() + "  " + myAngle.ToString());
        float g_ddPhi = -b * aDx - kg * g_phi;

        // Unlike the body controller, aDx accumulates here, and the camera turns by aDx *
        // deltaTime degrees about its local y.
        aDx += g_ddPhi * Time.deltaTime;

        Quaternion rot = playerCamera.transform.localRotation * Quaternion.Euler(new Vector3(0, aDx * Time.deltaTime, 0));
        Debug.Log(rot);
        playerCamera.transform.localRotation = rot;
    }
}
