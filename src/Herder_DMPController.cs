/*
 * Steers an automated herder each physics step with a heading-dynamics model. Either a
 * TargetSelector or an RL_TargetSelectionAgent supplies a target, which becomes a heading goal.
 * The yaw acceleration combines a pull toward that goal with push-away terms for whatever the
 * FieldOfView currently sees. Only the master client, or an instance with runSimulation set, runs
 * the model, and only while active is true. The herder then moves along its new heading at a speed
 * that eases near the goal.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Photon.Pun;

public class Herder_DMPController : MonoBehaviour
{
    public float movementSpeed = 5f;
    public float approachDistanceThreshold = 25f;
    public float goalDistanceApproachThreshold = 2.5f;
    /// <summary>
    /// Seconds spent turning in place. ActivateHerderAgent sets it to 1, and IntegrateModel counts
    /// it down.
    /// </summary>
    public float movementPause;
    [HideInInspector]
    public iniModelSettings modelSettings = new iniModelSettings();

    private Transform tr;
    private Rigidbody rb;

    public int herderNmmber;
    [HideInInspector]
    public Transform currentTarget;
    private Transform[] targets;
    private Transform[] obstacles;
    private Transform[] otherHerders;
    private Transform[] containmentAreas;

    public Transform headingGoal;
    private Vector3 gLoc;

    /// <summary>
    /// Yaw change per step in radians, kept between steps so that the -b * aDx term damps turning.
    /// </summary>
    private float aDx;
    public bool active = true;
    
    public bool RLTS = false;
    private TargetSelector targetSelector;
    private RL_TargetSelectionAgent rlTargetSelector;
    [HideInInspector]
    private FieldOfView fov;
    public bool runSimulation=false;

    public void Start()
    {
        tr = GetComponent<Transform>();
        rb = GetComponent<Rigidbody>();
        currentTarget = null;

        if (RLTS)
        {
            rlTargetSelector = GetComponent<RL_TargetSelectionAgent>();
        }
        else
        {
            targetSelector = GetComponent<TargetSelector>();
        }
        fov = GetComponent<FieldOfView>();
    }

    /// <summary>
    /// Fetches the chosen selector itself rather than relying on Start, enables it if present, and
    /// sets a one-second pause before movement.
    /// </summary>
    public void ActivateHerderAgent()
    {
        if (RLTS)
        {
            rlTargetSelector = GetComponent<RL_TargetSelectionAgent>();
            if (rlTargetSelector != null)
            {
                rlTargetSelector.active = true;
            }
        }
        else
        {
            targetSelector = GetComponent<TargetSelector>();
            if (targetSelector != null)
            {
                targetSelector.active = true;
            }
        }
        movementPause = 1f;
        active = true;
    }

    private void FixedUpdate()
    {
        if (!(runSimulation || PhotonNetwork.IsMasterClient))
        {
            return;
        }
        if (!active)
        {
            return;
        }
        // Velocities are zeroed so physics does not push the herder; IntegrateModel sets position
        // and rotation directly.
        rb.velocity=Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        currentTarget = null;
        if (!RLTS)
        {
            currentTarget = targetSelector.currentTarget;
        }
        else
        {
            currentTarget = rlTargetSelector.GetSelectedTarget();
        }
        IntegrateModel();
    }

    private void IntegrateModel()
    {
        otherHerders = fov.visibleHerders.ToArray();

        //GOAL INFO//
        Vector3 goal = Vector3.zero;
        if (currentTarget != null)
        {
            goal = currentTarget.position;
            goal.y = 0;
            // The goal is pushed outward from the world origin by offSet along the
            // origin-to-target line. Example: a target at (10,0,0) with offSet 6.5 gives
            // (16.5,0,0). A target at the origin gets no offset.
            gLoc = goal + (goal.normalized * modelSettings.offSet);
            headingGoal.position = gLoc;
        }
        else
        {
            // With no target, nothing turns, nothing moves, and movementPause is not counted down.
            return;
        }
        Vector3 goalVec = gLoc - tr.position;

        // Angle in radians from the goal direction to the facing. A positive value means the goal
        // lies counter-clockwise seen from above, and the minus sign in the acceleration turns the
        // herder toward it.
        float g_phi = Mathf.Deg2Rad * Vector3.SignedAngle(goalVec, transform.forward, Vector3.up);

        float steering = 0;
        float steering_phi = 0;

        Vector3 agentVec = Vector3.zero;

        //TARGET INFO//
        
        targets = new Transform[fov.visibleTargets.Count];
        for (int i=0; i<fov.visibleTargets.Count; i++)
        {
            targets[i] = fov.visibleTargets[i].transform;
        }

        //OBSTACLE INFO//
        obstacles = fov.visibleObstacles.ToArray();
        containmentAreas = fov.visibleContainmentAreas.ToArray();

        //CONTAINMENT AREAS//
        if (containmentAreas.Length > 0)
        {
            for (int ci=0; ci< containmentAreas.Length; ci++)
            {
                agentVec = containmentAreas[ci].position - tr.position;
                steering_phi = Mathf.Deg2Rad * Vector3.SignedAngle(agentVec, transform.forward, Vector3.up);
                
                // Each term k * phi * exp(-c|phi|) * exp(-c * distance) has a positive sign, so it
                // turns the heading away from the point. Example: k 50, phi 0.5, c 1.25 and 0.05,
                // distance 10 give 25 * 0.535 * 0.607 ≈ 8.1.
                steering += modelSettings.k_c * steering_phi * Mathf.Exp(-modelSettings.c6_c * Mathf.Abs(steering_phi)) * Mathf.Exp(-modelSettings.c7_c * agentVec.magnitude); 
            }
        }

        //OBSTACLES//
        if (obstacles.Length > 0)
        {
            for (int oi =0; oi<obstacles.Length; oi++)
            {
                agentVec = obstacles[oi].position - tr.position;

                steering_phi = Mathf.Deg2Rad * Vector3.SignedAngle(agentVec, transform.forward, Vector3.up);

                steering += modelSettings.k_o * steering_phi * Mathf.Exp(-modelSettings.c8_o * Mathf.Abs(steering_phi)) * Mathf.Exp(-modelSettings.c9_o * agentVec.magnitude);
            }
        }

        //TARGETS//
        if (currentTarget != null)
        {
            agentVec = goal - tr.position;

            steering_phi = Mathf.Deg2Rad * Vector3.SignedAngle(agentVec, transform.forward, Vector3.up);

            // The current target's ground point also repels, weighted by switching_function, while
            // the goal term pulls toward gLoc beyond it.
            steering += modelSettings.k_t * steering_phi * Mathf.Exp(-modelSettings.c3_t * Mathf.Abs(steering_phi)) * Mathf.Exp(-modelSettings.c4_t * agentVec.magnitude)*switching_function();
        }
        

        if (targets.Length > 0)
        {
            for (int pi = 0; pi < targets.Length; pi++)
            {
                // Other visible targets repel with the obstacle gains, but only those farther than
                // approachDistanceThreshold from the world origin.
                if (targets[pi] != currentTarget && Vector3.Magnitude(targets[pi].position) > approachDistanceThreshold)
                {
                    agentVec = targets[pi].position - tr.position;

                    steering_phi = Mathf.Deg2Rad * Vector3.SignedAngle(agentVec, transform.forward, Vector3.up);

                    steering += modelSettings.k_o * steering_phi * Mathf.Exp(-modelSettings.c8_o * Mathf.Abs(steering_phi)) * Mathf.Exp(-modelSettings.c9_o * agentVec.magnitude);
                }
            }
        }
        

        //HERDERS//
        if (otherHerders.Length > 0)
        {
            for (int hi = 0; hi < otherHerders.Length; hi++)
            {
                agentVec = otherHerders[hi].position - tr.position;

                steering_phi = Mathf.Deg2Rad * Vector3.SignedAngle(agentVec, transform.forward, Vector3.up);

                steering += modelSettings.k_o * steering_phi * Mathf.Exp(-modelSettings.c8_o * Mathf.Abs(steering_phi)) * Mathf.Exp(-modelSettings.c9_o * agentVec.magnitude);
            }
        }


        //ACCELERATION//
        float g_ddPhi = -modelSettings.b * aDx - modelSettings.k_g * g_phi * (Mathf.Exp(-modelSettings.c1_g * goalVec.magnitude) + modelSettings.c2_g) + steering; 
        
        // The new acceleration times one step replaces aDx rather than adding to it.
        aDx = g_ddPhi*Time.fixedDeltaTime;

        //ROTATION//
        tr.Rotate(Vector3.up * aDx * Mathf.Rad2Deg);
        
        if (goalVec.magnitude < goalDistanceApproachThreshold && Vector3.Magnitude(goal)<approachDistanceThreshold)
        {
            // When the herder is near a goal within approachDistanceThreshold of the origin, speed
            // is the distance minus 0.5, so 2.0 gives 1.5 and anything under 0.5 gives 0. Beyond 8
            // the speed resets to 5, and in between it keeps its last value.
            movementSpeed = Mathf.Max(goalVec.magnitude, 0.5f) - 0.5f;
        }
        else if (goalVec.magnitude > 8)
        {
            movementSpeed = 5;
        }
        if (movementPause <= 0)
        {
            // For example, a goal distance of 2.2 scales movementSpeed by 1 - exp(-2) ≈ 0.865.
            tr.position += transform.forward * movementSpeed * (1 - Mathf.Exp(-(goalVec.magnitude-0.2f)))  * Time.fixedDeltaTime;
        }
        else
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step.
            movementPause -= Time.deltaTime;
        }
    }

    private float sigmoid(float x)
    {
        return 1 / (1 + Mathf.Exp(-x));
    }

    private float heaviside(float x)
    {
        if (x > 0)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    private float switching_function()
    {
        if (currentTarget == null) { return 1; }

        // Angle in degrees between target and herder as seen from the world origin.
        float currentTargetAngle = Vector3.SignedAngle(currentTarget.position, tr.position, Vector3.up);
        float switchAngle = 5.0f;

        // Maps the angle through 1 - sigmoid(5 - |angle|): 0° gives about 0.007, 5° gives 0.5, and
        // 10° gives about 0.993.
        return (1 - sigmoid(switchAngle - Mathf.Abs(currentTargetAngle)));
    }

    private Transform[] getChildren(GameObject parent)
    {
        Transform[] children;
        // Keeps only the direct children of parent, dropping the parent itself and any deeper
        // descendants.
        Transform[] allChildren = parent.GetComponentsInChildren<Transform>();
        List<Transform> tempChildren = new List<Transform>();

        int ci = 0;
        foreach (Transform child in allChildren)
        {
            if (child.parent == parent.transform)
            {
                tempChildren.Add(child);
                ci += 1;
            }
        }

        children = tempChildren.ToArray();

        return (children);
    }
}
