/*
 * Keeps four lists of herders, targets, containment areas and obstacles that lie inside a view
 * cone, refreshed by a coroutine every updateDelay seconds. Each scan clears a list, collects
 * colliders within viewRadius on one layer mask, and keeps those whose direction from this object
 * lies within half of viewAngle of its forward vector. Targets are stored as TargetInfo snapshots
 * read from their movement controller.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Snapshot of one target at scan time; contained is a copied bool, so it does not change until the
/// next scan builds a new entry.
/// </summary>
public class TargetInfo
{
    public int targetNumber;
    public Transform transform;
    public bool contained;

    public TargetInfo(int targetNumber, Transform transform, bool contained)
    {
        this.targetNumber = targetNumber;
        this.transform = transform;
        this.contained = contained;
    }
}

public class FieldOfView : MonoBehaviour
{
    public float viewRadius;
    [Range(0,360)]
    public float viewAngle;
    public LayerMask herderMask;
    public LayerMask targetMask;
    public LayerMask obstacleMask;
    public LayerMask containmentAreaMask;

    public float updateDelay = 0.1f;

    public List<Transform> visibleHerders = new List<Transform>();
    public List<TargetInfo> visibleTargets = new List<TargetInfo>();
    public List<Transform> visibleObstacles = new List<Transform>();
    public List<Transform> visibleContainmentAreas = new List<Transform>();

    void Start()
    {
        // Started once, and the loop runs for the object's lifetime; the first scan comes only
        // after one delay, so the lists start empty.
        StartCoroutine(FindObjects());
    }

    System.Collections.IEnumerator FindObjects()
    {
        while (true)
        {
            yield return new WaitForSeconds(updateDelay);
            FindVisibleHerders();
            FindVisibleTargets();
            FindVisibleContainmentAreas();
            FindVisibleObstacles();
        }
    }

    /// <summary>
    /// Returns a flat unit vector where 0 degrees is +z and 90 degrees is +x; for a local angle the
    /// object's yaw is added first, so 30 degrees on an object turned 60 gives (1,0,0).
    /// </summary>
    public Vector3 DirectionFromAngle(float angleInDegress, bool angleIsGlobal)
    {
        if (!angleIsGlobal)
        {
            angleInDegress += transform.eulerAngles.y;
        }
        return new Vector3(Mathf.Sin(angleInDegress * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegress * Mathf.Deg2Rad));
    }

    void FindVisibleHerders()
    {
        visibleHerders.Clear();
        // OverlapSphere tests colliders, so a large collider touching the sphere counts even when
        // its transform lies outside viewRadius.
        Collider[] herdersInViewRadius = Physics.OverlapSphere(transform.position, viewRadius, herderMask);

        for (int i = 0; i < herdersInViewRadius.Length; i++)
        {
            Transform herder = herdersInViewRadius[i].transform;
            Vector3 dirToHerder = (herder.position - transform.position).normalized;
            // This object's own transform is skipped; the angle is measured in 3D, so a height
            // difference widens it, and with viewAngle 90 only objects under 45 degrees off
            // forward pass.
            if (herder != gameObject.transform && Vector3.Angle(transform.forward, dirToHerder) < viewAngle / 2)
            {
                visibleHerders.Add(herder);
            }
        }
    }

    void FindVisibleTargets()
    {
        visibleTargets.Clear();
        Collider[] targetsInViewRadius = Physics.OverlapSphere(transform.position, viewRadius, targetMask);

        for (int i = 0; i < targetsInViewRadius.Length; i++)
        {
            Transform target = targetsInViewRadius[i].transform;
            Vector3 dirToTarget = (target.position - transform.position).normalized;
            if (Vector3.Angle(transform.forward, dirToTarget) < viewAngle / 2)
            {
                // Every collider on targetMask must carry a TargetMovement_Controller; otherwise
                // this line throws and the scanning coroutine stops.
                TargetMovement_Controller currentTarget = target.GetComponent<TargetMovement_Controller>();
                TargetInfo currentTargetInfo = new TargetInfo(currentTarget.targetNumber, target.transform, currentTarget.inContainmentArea);

                visibleTargets.Add(currentTargetInfo);
            }
        }
    }

    void FindVisibleObstacles()
    {
        visibleObstacles.Clear();
        Collider[] obstaclesInViewRadius = Physics.OverlapSphere(transform.position, viewRadius, obstacleMask);

        for (int i = 0; i < obstaclesInViewRadius.Length; i++)
        {
            Transform obstacle = obstaclesInViewRadius[i].transform;
            Vector3 dirToObstacle = (obstacle.position - transform.position).normalized;
            if (Vector3.Angle(transform.forward, dirToObstacle) < viewAngle / 2)
            {
                visibleObstacles.Add(obstacle);
            }
        }
    }

    void FindVisibleContainmentAreas()
    {
        visibleContainmentAreas.Clear();
        Collider[] containmentAreasInViewRadius = Physics.OverlapSphere(transform.position, viewRadius, containmentAreaMask);

        for (int i = 0; i < containmentAreasInViewRadius.Length; i++)
        {
            Transform containmentArea = containmentAreasInViewRadius[i].transform;
            Vector3 dirToContainmentArea = (containmentArea.position - transform.position).normalized;
            if (Vector3.Angle(transform.forward, dirToContainmentArea) < viewAngle / 2)
            {
                visibleContainmentAreas.Add(containmentArea);
            }
        }
    }
}
