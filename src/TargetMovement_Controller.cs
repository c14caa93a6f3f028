/*
 * Drives a target agent with Rigidbody forces. Each physics step it adds a push away from every
 * herder closer than repulsionDistance to the latest wall push-back, caps the total and applies
 * it. Collision and trigger callbacks feed that loop: they store the wall force and flag when the
 * target enters, and then settles inside, the containment area. All physics handlers run only on
 * the master client unless runSimulation is set. Nothing moves until ActivateTarget has gathered
 * the herder bodies and set active.
 */
using UnityEngine;

public class TargetMovement_Controller : MonoBehaviour
{
    [HideInInspector]
    public int targetNumber;
    [SerializeField]
    Rigidbody[] herders;
    public Vector3 initPos;

    Vector3 movementForce;
    Vector3 fenceRepulsiveForce;

    public float maxMotionForce = 10f;
    public float maxRepellForce = 30f;
    public float targetSpeed = 1f;

    public float repulsionFactor = 20.0f;
    public float repulsionDistance = 10.0f;

    public float fence_repulsion = 4;

    public bool active;

    public bool inContainmentArea;
    public bool targetContained;
    public bool targetRunning;

	public bool runSimulation;

    // Start is called before the first frame update
    void Start()
    {
        active = false;
        initPos = gameObject.transform.position;
        // Keeps the spawn x and z but sets y to half the world-space height, so a reset places the
        // object's bottom at y 0.
        initPos = new Vector3(initPos.x, transform.lossyScale.y / 2, initPos.z);

        
    }

    void FixedUpdate()
    {
		// Movement is computed only by the master client unless runSimulation forces a local run;
		// on other clients every physics callback returns at once.
		if(!runSimulation && !Photon.Pun.PhotonNetwork.IsMasterClient) 
			return;
        if (active)
        {
            // Starts from the wall force that OnCollisionStay stored in the previous step; it is
            // cleared after use below, so a wall pushes only while contact continues.
            movementForce = fenceRepulsiveForce;
            bool inRepellArea = false;

            for(int i = 0; i < herders.Length; i++)
            {
                Vector3 dif = transform.position - herders[i].transform.position;
                // Height is ignored, so only horizontal separation counts for both distance and
                // direction.
                dif.y = 0;

                Vector3 tempForce = Vector3.zero;

                if(dif.magnitude < repulsionDistance) 
                {
                    targetRunning = true;
                    inRepellArea = true;
                    // The size is repulsionDistance / distance, so it grows as a herder closes in:
                    // at distance 5 with repulsionDistance 10 the unit vector is scaled by 2, then
                    // by repulsionFactor 20 to give 40, and each close herder adds its own share.
                    tempForce += dif.normalized * (repulsionDistance / dif.magnitude);
                    movementForce += tempForce * repulsionFactor;
                }
            }

            if(!inRepellArea)
            {
                targetRunning = false;
            }

            // With maxRepellForce 30, the 40 from one close herder is cut to 30 before speed and
            // timestep scaling.
            AddForce(maxRepellForce);
            fenceRepulsiveForce = Vector3.zero;
            movementForce = Vector3.zero;
        }
        else
        {
           // An inactive target is held still every step and loses any contained flag.
           targetContained = false;
           GetComponent<Rigidbody>().velocity =  Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }

    void OnDestroy()
    {
        // Removes the parent and everything under it along with this target, so transform.parent
        // must exist here.
        Destroy(transform.parent.gameObject);

    }

    public void ActivateTarget()
    {
        // Needs a scene object named Herders; every Rigidbody on it or under it counts as a herder
        // and replaces the serialized list.
        GameObject herderParent = GameObject.Find("Herders");
        herders = herderParent.GetComponentsInChildren<Rigidbody>();
        active = true;
    }
    
    Vector3 RandomMotion()
    {
        return new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f);
    }

    void AddForce(float maxForce)
    {
        // Magnitude times normalized rebuilds the same vector; ClampMagnitude then limits its
        // length to maxForce and keeps its direction.
        Vector3 m = Vector3.ClampMagnitude(movementForce.magnitude * movementForce.normalized, maxForce);
        
        GetComponent<Rigidbody>().AddForce(m * targetSpeed * Time.fixedDeltaTime);
    }

    void OnCollisionStay(Collision col)
    {
		if(!runSimulation && !Photon.Pun.PhotonNetwork.IsMasterClient) 
			return;
        ContactPoint[] contacts;


        if (col.gameObject.tag == "Wall")
        {
            Vector3 force = Vector3.zero;
            contacts = col.contacts;

            foreach (ContactPoint c in contacts)
            {
                force += c.normal;

            }
            // Averages the contact normals and rescales them to fence_repulsion, so the push
            // points away from the wall with a fixed strength whatever the number of contacts; y
            // is zeroed after scaling, so a tilted normal ends slightly weaker.
            force /= col.contacts.Length;
            force = force.normalized * fence_repulsion;
            force.y = 0;
            fenceRepulsiveForce = force;
        }
    }

	
	void OnTriggerEnter(Collider other)
	{
		if(!runSimulation && !Photon.Pun.PhotonNetwork.IsMasterClient) 
			return;

        if (other.gameObject.tag == "ContainmentArea")
        {
            inContainmentArea = true;
        }
	}

    void OnTriggerStay(Collider other)
	{
		if(!runSimulation && !Photon.Pun.PhotonNetwork.IsMasterClient) 
			return;
        if (other.gameObject.tag == "ContainmentArea")
        {


			inContainmentArea = true;

            // The higher drag inside the area slows the target below the 0.1 speed threshold,
            // where it is stopped and marked contained once.
            GetComponent<Rigidbody>().drag = 0.8f;
            if (GetComponent<Rigidbody>().velocity.magnitude < .1 &&  !targetContained)
            {
                
                
                
                GetComponent<Rigidbody>().velocity =  Vector3.zero;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

                targetContained = true;
            }
        }
	}

	
	void OnTriggerExit(Collider other)
	{
		if(!runSimulation && !Photon.Pun.PhotonNetwork.IsMasterClient) 
			return;
        if (other.gameObject.tag == "ContainmentArea")
        {
            inContainmentArea = false;
        }
	}
}
