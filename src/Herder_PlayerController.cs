/*
 * Lets a human drive a herder while active: the mouse turns it about y and W, A, S and D move it,
 * with the cursor locked and hidden.
 */
using UnityEngine;

public class Herder_PlayerController : MonoBehaviour {

	public bool active = false;
    public float movementSpeed = 5.0f;
    public Camera playerCamera;
    private float rotationSpeed = 1.0f;

	void Start() {
		// Always starts inactive, whatever the inspector value is.
		active = false;
	}

	// Update is called once per frame
	void Update () {
        
        if (active)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

            // turning with mouse
            transform.Rotate(0, Input.GetAxis("Mouse X") * rotationSpeed, 0);

            //walking with WASD
            Vector3 moveVec = Vector3.zero;
            // W takes priority over S and D over A. Pressing W and D together adds two unit
            // vectors, so diagonal moves are about 1.41 times movementSpeed.
            if (Input.GetKey(KeyCode.W))
            {
                moveVec += transform.forward;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                moveVec += transform.forward * -1f;
            }

            if (Input.GetKey(KeyCode.D))
            {
                moveVec += transform.right;
            }
            else if (Input.GetKey(KeyCode.A))
            {
                moveVec += transform.right * -1f;
            }

            transform.localPosition += moveVec * movementSpeed * Time.deltaTime;

        }

	}
}
