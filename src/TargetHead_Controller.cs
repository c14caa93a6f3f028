/*
 * Keeps a target's head just above its body and turns it gradually toward the body's direction of
 * travel.
 */
using UnityEngine;

public class TargetHead_Controller : MonoBehaviour
{

	public GameObject Body;
	public float headOffSet = 0.01f;
	public float rotationSpeed = 2.0f;

    // Update is called once per frame
    void Update()
    {
	    Vector3 pos = Body.transform.position;
	    pos.y = pos.y + headOffSet;
	    transform.position = pos;

		Vector3 targetDir = Body.GetComponent<Rigidbody>().velocity;
		// Skipped at zero velocity, keeping the last facing; otherwise it turns about 3% per frame
		// at 60 fps with rotationSpeed 2.
		if(targetDir != Vector3.zero) {
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime*rotationSpeed);
		}

    }
}
