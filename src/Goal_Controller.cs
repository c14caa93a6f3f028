/*
 * Declares an empty MonoBehaviour that adds no fields or behavior of its own.
 */
using UnityEngine;

public class Goal_Controller : MonoBehaviour
{

}
