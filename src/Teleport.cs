/*
 * Moves the target object and its camera to one fixed world position whenever any collider enters
 * this trigger.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public GameObject target;
    public GameObject targetCamera;
    public Vector3 targetPosition = Vector3.zero;

    void OnTriggerEnter()
    {
        target.transform.position = targetPosition;

        targetCamera.transform.position = targetPosition;
    }
}
