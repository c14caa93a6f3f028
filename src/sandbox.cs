using UnityEngine;

public class sandbox : MonoBehaviour
{
    public Transform sphereA;
    public Transform sphereB;
    public Transform origin;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        // angle determination

        // determine the angle of each agent
        // turn position into angles
        float angleA = GetAngleToOrigin(sphereA.position);
        float angleB = GetAngleToOrigin(sphereB.position);
        // determine the angle difference between whether our agent is on the left or right

        // determine angle to target
        Vector3 globalDir = (sphereB.position - sphereA.position);
        float gRads = Mathf.Deg2Rad * Vector3.SignedAngle(globalDir, sphereA.forward, Vector3.up);

        float aTotalAngleDiff = AngleBetweenAgents(sphereA.position, sphereB.position);
        Debug.Log("A: " + angleA.ToString());
        Debug.Log("B: " + angleB.ToString());
        Debug.Log("Diff: " + aTotalAngleDiff.ToString());
        Debug.Log("gDir: " + globalDir.ToString() + "    gAngle: " + gRads.ToString());
    }

    private float NewAngleCalc(Vector3 target, Vector3 origin)
    {
        Vector3 tar = (target - origin).normalized;
        
        return Vector3.Angle(transform.forward, tar);
    }

    private float AngleBetweenAgents(Vector3 agentA, Vector3 agentB)
    {
        float aAngle = GetAngleToOrigin(agentA);
        float bAngle = GetAngleToOrigin(agentB);

        return AngleDiff(bAngle, aAngle);
    }


    // Gets the agents, global position angle to the origin in Degrees
    private float GetAngleToOrigin(Vector3 pos)
    {

        float ang = 0;
        // Q 3 & 4
        if (pos.x < 0)
        {
            ang = 270f - Mathf.Atan(pos.z / -pos.x) * 180 / Mathf.PI;
        // Q 1 & 2
        } else
        {
            ang = 90 + Mathf.Atan(pos.z / pos.x) * 180 / Mathf.PI;
        }

        if (ang > 180)
        {
            ang -= 360;
        }

        return ang;
    }

    // returns the smalled and absolute difference between angle A and B
    private float AngleDiff(float angleA, float angleB)
    {
        float diff = Mathf.Abs(angleA-angleB);
        if (diff > 180)
        {
            diff = 360 - diff;
        }
        return diff;
    }
}
