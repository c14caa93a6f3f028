using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;

public class RL_TargetSelectionAgent : Agent
{
    [Header("Other Herders: ")]
    // Other Herder rigidbodies
    public Rigidbody[] otherHerders;
    // Normalisation factors
    public int maxTargets = 5;
    public float positionNormFactor = 60f;
    public float velocityNormFactor = 5f;

    // Target rigidbodies (parts of herd not containted yet)
    private Rigidbody[] targets;
    // array for determining which targets have been contained, starts of as an array of falses, and changes the individual targets index to true when contained
    private bool[] targetsContained;
    // Important Transforms
    private Transform trHerder;
    private Rigidbody rbHerder;

    // containment area containing herd
    public Transform containmentArea;

    public int targetNumber = 0;
    private int[] targetorder;
    public bool active = false;

    // Starts
    public override void Initialize()
    {
        trHerder = transform;
        rbHerder = GetComponent<Rigidbody>();
    }

    public override void OnEpisodeBegin()
    {
        targetNumber = 0;
    }

    public void SetTargets(GameObject herd)
    {
        targets = herd.GetComponentsInChildren<Rigidbody>();
        targetsContained = new bool[targets.Length];
    }

    public override void CollectObservations(VectorSensor sensor)
    {
        if (!active)
        {
            return;
        }

        // Specfics of the herder
        sensor.AddObservation(trHerder.position.x / positionNormFactor);
        sensor.AddObservation(trHerder.position.z / positionNormFactor);
        sensor.AddObservation(rbHerder.velocity.x / velocityNormFactor);
        sensor.AddObservation(rbHerder.velocity.z / velocityNormFactor);

        // Other HERDER info
        for (int i = 0; i < otherHerders.Length; i++)
        {
            sensor.AddObservation(otherHerders[i].transform.position.x / positionNormFactor);
            sensor.AddObservation(otherHerders[i].transform.position.z / positionNormFactor);
            sensor.AddObservation(otherHerders[i].velocity.x / velocityNormFactor);
            sensor.AddObservation(otherHerders[i].velocity.z / velocityNormFactor);
        }

        // Containment area
        sensor.AddObservation(containmentArea.transform.position.x / positionNormFactor);
        sensor.AddObservation(containmentArea.transform.position.z / positionNormFactor);

        // Target info
        for (int i = 0; i < maxTargets; i++)
        // loops for maxTargets number of iterations
        {
            if (i < targets.Length)
            // while it is a valid target
            {
                sensor.AddObservation(targets[i].transform.position.x / positionNormFactor);
                sensor.AddObservation(targets[i].transform.position.z / positionNormFactor);
                sensor.AddObservation(targets[i].velocity.x / velocityNormFactor);
                sensor.AddObservation(targets[i].velocity.z / velocityNormFactor);
                // determining whether it is in conatinment area or not
                if (targets[i].gameObject.GetComponent<TargetMovement_Controller>().inContainmentArea == true)
                {
                    sensor.AddObservation(0f);
                }
                else
                {
                    sensor.AddObservation(1f);
                }
            }else
            // whilst it is out of range of possible targets, fill uop with 0s for now, as evidented its length
            {
                sensor.AddObservation(0f);
                sensor.AddObservation(0f);
                sensor.AddObservation(0f);
                sensor.AddObservation(0f);
                sensor.AddObservation(0f);
            }
        }
    }

    // Cumulative Reward related
    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        if (!active)
        {
            return;
        }
        AddReward(-0.0001f);

        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i].gameObject.GetComponent<TargetMovement_Controller>().inContainmentArea != targetsContained[i])
            {
                if (targets[i].gameObject.GetComponent<TargetMovement_Controller>().inContainmentArea == true)
                {
                    Debug.Log("Positive Contained Reward");
                    AddReward(0.2f);
                    targetsContained[i] = true;
                } else
                {
                    Debug.Log("Negative Uncontained Reward");
                    AddReward(-0.4f);
                    targetsContained[i] = false;
                }
            }
        }

        targetNumber = actionBuffers.DiscreteActions[0];
    }

    // the target of the last action, as the Heuristic defines the actions
    public Transform GetSelectedTarget()
    {
        if (targetNumber == 1)
        {
            return containmentArea;
        }
        if (targetNumber >= 3 && targetNumber - 3 < targets.Length)
        {
            return targets[targetNumber - 3].transform;
        }
        return null;
    }

    private int GetTarget()
    {
        return Random.Range(0, (targets.Length + 1));
    }

    private float[] GetTargetDistancesFromContainmentArea()
    {
        float[] tDist = new float[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            tDist[i] = Vector3.Distance(targets[i].transform.localPosition, containmentArea.transform.localPosition);
        }
        return tDist;
    }

    private float[,] GetTargetDistancesFromHerders()
    {
        float[,] tDist = new float[targets.Length, 1 + otherHerders.Length]; // targets.Length rows, and 1 + otherHerders.Length columns

        // for each Target
        for (int i = 0; i < targets.Length; i++)
        {
            // get distance from herder
            tDist[i, 0] = Vector3.Distance(targets[i].transform.localPosition, trHerder.localPosition);
            // for each target matched with an otherHerder, get the distance
            for (int j = 0; j < otherHerders.Length; j++)
            {
                tDist[i, j + 1] = Vector3.Distance(targets[i].transform.localPosition, otherHerders[j].transform.localPosition);
            }
        }

        return tDist;
    }


    private float[] GetTargetDistances()
    {
        float[] tDist = new float[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            tDist[i] = Vector3.Distance(targets[i].transform.localPosition, trHerder.localPosition);
        }
        return tDist;
    }
    public override void Heuristic(in ActionBuffers actionsOut)
    {
        ActionSegment<int> actionsSegment = actionsOut.DiscreteActions;
        actionsSegment[0] = 0;
        // go to first target
        if (Input.GetKey(KeyCode.RightArrow))
        {
            actionsSegment[0] = 3;
            return;
        }
        // go to second target
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            actionsSegment[0] = 4;
            return;
        }
        // go to containment area
        if (Input.GetKey(KeyCode.UpArrow))
        {
            actionsSegment[0] = 1;
            return;
        }
        // stop
        if (Input.GetKey(KeyCode.DownArrow))
        {
            actionsSegment[0] = 2;
            return;
        }
    }
    private int[] GetTargetOrder()
    {
        int[] order = new int[targets.Length];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = i;
        }
        System.Array.Sort(GetTargetDistances(), order);
        return order;
    }
}
