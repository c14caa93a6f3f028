/*
 * Marker component that exposes only a public active flag for obstacle objects.
 */
using UnityEngine;

public class ObstacleController : MonoBehaviour
{
    public bool active;
}
