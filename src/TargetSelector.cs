/*
 * Chooses which target a herder chases and re-decides every quarter second in a coroutine, once
 * active is set. It reads the visible targets and visible herders that the FieldOfView component
 * on the same object collects. It then either follows a fixed target order or calls
 * SuccessiveClosestAnglePolicy, which compares bearings around the world origin. Update drops the
 * current target as soon as it enters the containment area, moves the order index on and sets the
 * herder's movement fields. The other policies follow the same pattern: first claim targets nearer
 * to this herder than to the other visible herder, then fall back to the one farthest from that
 * herder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetSelector : MonoBehaviour
{

    [HideInInspector]
    public Transform currentTarget;

    [HideInInspector] 
    public bool active;

    /// <summary>
    /// Supplies the visibleTargets and visibleHerders lists; every policy compares only against
    /// visibleHerders[0].
    /// </summary>
    [HideInInspector] FieldOfView fov;

    /// <summary>
    /// When set, targets come from targetOrder instead of the angle policy.
    /// </summary>
    public bool runTargetOrder;
    public int[] targetOrder;
    /// <summary>
    /// Position in targetOrder; SetTargetOrderList sets it and Update moves it on.
    /// </summary>
    int targetOrderIndex;

    float decisionDelay = .25f;

    /// <summary>
    /// Angular width, in degrees of origin bearing, within which two targets count as one cluster
    /// in the collinear policies.
    /// </summary>
    float clusterAngle = 25f;
    // Start is called before the first frame update
    void Start()
    {
        fov = GetComponent<FieldOfView>();
        StartCoroutine(MakeTargetSelectionDecisionWithDelay());
    }

    public void SetTargetOrderList(int[] targetList)
    {
        targetOrder = targetList;
        // Each herder starts five entries further into the shared list: herder 0 reads from index
        // 0 and herder 1 from index 5.
        targetOrderIndex = GetComponent<Herder_DMPController>().herderNmmber * 5;
    }

    IEnumerator MakeTargetSelectionDecisionWithDelay()
    {
        while(true)
        {
            // Runs once at Start and then after every delay; the loop never exits by itself, so it
            // runs as long as Unity keeps the coroutine alive.
            MakeTargetSelectionDecision();
            yield return new WaitForSeconds(decisionDelay);
        }
    }

    public void MakeTargetSelectionDecision()
    {

        // Until active is set the coroutine keeps ticking but changes nothing.
        if (!active)
        {
            return;
        }
        // Kept so that LookAt is called only when the choice actually changes.
        Transform lastTransform = currentTarget;

        if (runTargetOrder)
        {
            if (targetOrderIndex < targetOrder.Length)
            {
                for (int i = 0; i < fov.visibleTargets.Count; i++)
                {
                    // Order entries count from zero and targetNumber counts from one, hence the
                    // +1. An entry of -1 matches nothing, and a wanted target that is not visible
                    // is not found, so in both cases currentTarget keeps its previous value.
                    if (targetOrder[targetOrderIndex] != -1 && fov.visibleTargets[i].transform.GetComponent<TargetMovement_Controller>().targetNumber == (targetOrder[targetOrderIndex] + 1))
                    {
                        currentTarget = fov.visibleTargets[i].transform;
                    }
                }
            }

            else
            {
                // Past the end of the order list the herder has nothing left to chase.
                currentTarget = null;
            }
        }

        else
        {
            currentTarget = SuccessiveClosestAnglePolicy();
        }
        
        if (currentTarget != null && currentTarget != lastTransform)
        {
            // The component's transform is this object's own, so this turns the herder to face the
            // new target once, at the moment of switching.
            transform.GetComponent<Herder_DMPController>().transform.LookAt(currentTarget);
        }
    }

    public void FixedUpdate()
    {
    }

    private void Update()
    {
        // Checked every frame rather than at decision time, so a target is dropped in the same
        // frame it is flagged as inside the containment area.
        if (currentTarget != null && currentTarget.GetComponent<TargetMovement_Controller>().inContainmentArea)
        {
            currentTarget = null;

            if (runTargetOrder)
            {
                // Moves to the next entry only when the ordered target is contained; a target that
                // is never contained holds the index in place.
                targetOrderIndex++;
            }
            transform.GetComponent<Herder_DMPController>().movementPause = 1f;
            transform.GetComponent<Herder_DMPController>().movementSpeed = 5f;
        }
    }

    /// <summary>
    /// Among uncontained targets, picks the one whose bearing is closest to this herder's. When
    /// another herder is visible, only targets closer in bearing to this herder than to that herder
    /// count. If none qualifies and some target is uncontained, it takes the target farthest in
    /// bearing from the other herder, and returns null if that herder is already chasing it.
    /// </summary>
    Transform FOVClosestAnglePolicy()
    {
        Transform target = null;
        int containedCount = 0;

        float closestAngle = 360;
        foreach (TargetInfo visibleTarget in fov.visibleTargets)
        {
            if (!visibleTarget.contained)
            {
                float dif = AngleBetweenAgents(visibleTarget.transform.position, transform.position);
                if (fov.visibleHerders.Count == 0)
                {
                    if (dif < closestAngle)
                    {
                        target = visibleTarget.transform;
                        closestAngle = dif;
                    }
                }

                else
                {
                    float otherHerderAngle = AngleBetweenAgents(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);

                    if (dif < otherHerderAngle)
                    {
                        if (dif < closestAngle)
                        {
                            target = visibleTarget.transform;
                            closestAngle = dif;
                        }
                    }
                }
            }

            else
            {
                containedCount += 1;
            }
        }
        
        // containedCount < Count holds when at least one visible target is still uncontained.
        if (target == null && fov.visibleHerders.Count != 0 && containedCount < fov.visibleTargets.Count)
        {
            float furthestAngle = 0f;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (!visibleTarget.contained)
                {
                    float HerderDif = AngleBetweenAgents(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);
                    if (HerderDif > furthestAngle)
                    {
                        target = visibleTarget.transform;
                        furthestAngle = HerderDif;
                    }
                }
            }

            if (fov.visibleHerders[0].GetComponent<TargetSelector>().currentTarget == target)
            {
                target = null;
            }

        }

        return target;
    }

    /// <summary>
    /// Same selection as FOVClosestAnglePolicy, but the fallback needs at least two uncontained
    /// visible targets. Any pick is then exchanged for a target within clusterAngle of it that lies
    /// farther from the origin.
    /// </summary>
    Transform FOVColinearClosestAnglePolicy()
    {
        Transform target = null;
        int containedCount = 0;

        float closestAngle = 181;
        foreach (TargetInfo visibleTarget in fov.visibleTargets)
        {
            if (!visibleTarget.contained)
            {
                float dif = AngleBetweenAgents(visibleTarget.transform.position, transform.position);
                if (fov.visibleHerders.Count == 0)
                {
                    if (dif < closestAngle)
                    {
                        target = visibleTarget.transform;
                        closestAngle = dif;
                    }
                }

                else
                {
                    float otherHerderAngle = AngleBetweenAgents(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);

                    if (dif < otherHerderAngle)
                    {
                        if (dif < closestAngle)
                        {
                            target = visibleTarget.transform;
                            closestAngle = dif;
                        }
                    }
                }
            }

            else
            {
                containedCount += 1;
            }
        }

        

        // With 3 visible and 2 contained, 2 < 2 fails and no fallback target is chosen.
        if (target == null && fov.visibleHerders.Count != 0 && containedCount < fov.visibleTargets.Count - 1)
        {
            float furthestAngle = 0f;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (!visibleTarget.contained)
                {
                    float HerderDif = AngleBetweenAgents(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);
                    if (HerderDif > furthestAngle)
                    {
                        target = visibleTarget.transform;
                        furthestAngle = HerderDif;
                    }
                }
            }

        }

        if (target != null)
        {
            // position.magnitude is the distance from the world origin. The cluster test uses the
            // updated target, so one pass can walk outward through a chain of nearby targets;
            // contained targets are not excluded here.
            float closestMagnitude = target.position.magnitude;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (visibleTarget.targetNumber != target.GetComponent<TargetMovement_Controller>().targetNumber && AngleBetweenAgents(visibleTarget.transform.position, target.position) < clusterAngle)
                {
                    if (closestMagnitude < visibleTarget.transform.position.magnitude)
                    {
                        target = visibleTarget.transform;
                        closestMagnitude = visibleTarget.transform.position.magnitude;
                    }
                }
            }
        }
        
        return target;
    }

    /// <summary>
    /// Distance-based version. Candidates must be within 150 units of this herder and, when another
    /// herder is visible, nearer to this herder than to it; the nearest wins. The fallback and the
    /// outward cluster step follow the angle version. A result that the other herder already chases
    /// becomes null and sets this herder's movementPause to 1.
    /// </summary>
    Transform FOVSuccessiveCollinearDistancePolicy()
    {
        Transform target = null;
        int containedCount = 0;

        // The start value of 150 is the largest distance accepted in either branch.
        float closestDistance = 150;
        foreach (TargetInfo visibleTarget in fov.visibleTargets)
        {
            if (!visibleTarget.contained)
            {
                float dif = Vector3.Distance(visibleTarget.transform.position, transform.position);
                if (fov.visibleHerders.Count == 0)
                {
                    if (dif < closestDistance)
                    {
                        target = visibleTarget.transform;
                        closestDistance = dif;
                    }
                }

                else
                {
                    float otherHerderDistance = Vector3.Distance(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);

                    if (dif < otherHerderDistance)
                    {
                        if (dif < closestDistance)
                        {
                            target = visibleTarget.transform;
                            closestDistance = dif;
                        }
                    }
                }
            }

            else
            {
                containedCount += 1;
            }
        }



        if (target == null && fov.visibleHerders.Count != 0 && containedCount < fov.visibleTargets.Count - 1)
        {
            float furthestDistance = 0f;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (!visibleTarget.contained)
                {
                    float HerderDif = Vector3.Distance(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);
                    if (HerderDif > furthestDistance)
                    {
                        target = visibleTarget.transform;
                        furthestDistance = HerderDif;
                    }
                }
            }

        }

        if (target != null)
        {
            float closestMagnitude = target.position.magnitude;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (visibleTarget.targetNumber != target.GetComponent<TargetMovement_Controller>().targetNumber && AngleBetweenAgents(visibleTarget.transform.position, target.position) < clusterAngle)
                {
                    if (closestMagnitude < visibleTarget.transform.position.magnitude)
                    {
                        target = visibleTarget.transform;
                        closestMagnitude = visibleTarget.transform.position.magnitude;
                    }
                }
            }
        }



        if (fov.visibleHerders.Count != 0 && target != null && fov.visibleHerders[0].GetComponent<TargetSelector>().currentTarget == target)
        {
            target = null;
            transform.GetComponent<Herder_DMPController>().movementPause = 1f;

        }

        if (fov.visibleHerders.Count != 0 && target != null && fov.visibleHerders[0].GetComponent<TargetSelector>().currentTarget == target)
        {
            target = null;
            transform.GetComponent<Herder_DMPController>().movementPause = 1f;

        }


        return target;
    }

    /// <summary>
    /// Prefers the uncontained target farthest from the world origin. When another herder is
    /// visible, only targets nearer to this herder than to that herder count. The fallback picks
    /// the target farthest from the other herder, and only when at least two visible targets are
    /// uncontained.
    /// </summary>
    Transform GlobalContainmentDistancePolicy()
    {
        Transform target = null;
        int containedCount = 0;

        // Starts at 0 and keeps the largest distance from the origin seen so far.
        float furthestOriginDistance = 0;
        foreach (TargetInfo visibleTarget in fov.visibleTargets)
        {
            if (!visibleTarget.contained)
            {
                
                if (fov.visibleHerders.Count == 0)
                {
                    Vector3 difPos = visibleTarget.transform.position;
                    if (difPos.magnitude > furthestOriginDistance)
                    {
                        target = visibleTarget.transform;
                        furthestOriginDistance = difPos.magnitude;
                    }
                }

                else
                {
                    float ourHerderDistance = Vector3.Distance(visibleTarget.transform.position, transform.position);
                    float otherHerderDistance = Vector3.Distance(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);
                    if (ourHerderDistance < otherHerderDistance)
                    {
                        Vector3 difPos = visibleTarget.transform.position;

                        if (difPos.magnitude > furthestOriginDistance)
                        {
                            target = visibleTarget.transform;
                            furthestOriginDistance = difPos.magnitude;
                        }
                    }
                }
            }

            else
            {
                containedCount += 1;
            }
        }
        
        if (target == null && fov.visibleHerders.Count != 0 && containedCount < fov.visibleTargets.Count - 1)
        {
            float furthestMagnitude = 0f;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (!visibleTarget.contained)
                {
                    Vector3 HerderDif = visibleTarget.transform.position - fov.visibleHerders[0].transform.position;
                    if (HerderDif.magnitude > furthestMagnitude)
                    {
                        target = visibleTarget.transform;
                        furthestMagnitude = HerderDif.magnitude;
                    }
                }
            }

        }
        
        return target;
    }
    /// <summary>
    /// Returns the gap, from 0 to 180 degrees, between the two positions' bearings around the world
    /// origin, so agents on one ray from the origin give 0 whatever their distances.
    /// </summary>
    float AngleBetweenAgents(Vector3 agentA, Vector3 agentB)
    {
        float angleA = GetAngleToOrigin(agentA);
        float angleB = GetAngleToOrigin(agentB);

        
        float dif = AngleDiff(angleB, angleA);
        return dif;
    }

    /// <summary>
    /// Gives a bearing in the xz plane, with y ignored: (1,0,-1) gives 45, (1,0,1) gives 135, and
    /// (-1,0,1) gives 225, which is folded to -135.
    /// </summary>
    float GetAngleToOrigin(Vector3 pos)
    {
        float angle = 0;

        //from left to top
        if (pos.x < 0)
        {
            angle = 270 - Mathf.Atan(pos.z / -pos.x) * 180 / Mathf.PI;
        }

        //from top to right
        else
        {
            angle = 90 + Mathf.Atan(pos.z / pos.x) * 180 / Mathf.PI;
        }

        //-180 < Angle <= 180
        if (angle > 180)
        {
            angle -= 360;
        }

        return angle;
    }

    /// <summary>
    /// Takes the shorter way round: 170 and -170 are 340 apart, which is reported as 20.
    /// </summary>
    float AngleDiff(float angleA, float angleB)
    {
        float dif = Mathf.Abs(angleA - angleB);

        if (dif > 180)
        {
            dif = 360 - dif;
        }

        return dif;
    }

    /// <summary>
    /// The policy used when runTargetOrder is off. Among uncontained visible targets it picks the
    /// one whose bearing is closest to this herder's; the start value 181 lets any gap up to 180
    /// qualify. If nothing qualifies and at least two targets are uncontained, it takes the target
    /// farthest in bearing from the other herder.
    /// </summary>
    Transform SuccessiveClosestAnglePolicy()
    {
        Transform target = null;
        int containedCount = 0;

        float closestAngle = 181;
        foreach (TargetInfo visibleTarget in fov.visibleTargets)
        {
            if (!visibleTarget.contained)
            {
                float dif = AngleBetweenAgents(visibleTarget.transform.position, transform.position);
                if (fov.visibleHerders.Count == 0)
                {
                    if (dif < closestAngle)
                    {
                        target = visibleTarget.transform;
                        closestAngle = dif;
                    }
                }

                else
                {
                    float otherHerderAngle = AngleBetweenAgents(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);

                    // Example: a target at bearing 40, this herder at 10 and the other herder at
                    // 60 give gaps of 30 and 20, so this herder skips the target.
                    if (dif < otherHerderAngle)
                    {
                        if (dif < closestAngle)
                        {
                            target = visibleTarget.transform;
                            closestAngle = dif;
                        }
                    }
                }
            }

            else
            {
                containedCount += 1;
            }
        }

        

        if (target == null && fov.visibleHerders.Count != 0 && containedCount < fov.visibleTargets.Count - 1)
        {
            float furthestAngle = 0f;
            foreach (TargetInfo visibleTarget in fov.visibleTargets)
            {
                if (!visibleTarget.contained)
                {
                    float HerderDif = AngleBetweenAgents(visibleTarget.transform.position, fov.visibleHerders[0].transform.position);
                    if (HerderDif > furthestAngle)
                    {
                        target = visibleTarget.transform;
                        furthestAngle = HerderDif;
                    }
                }
            }

        }

        return target;
    }

}
