/*
 * Keeps a marker 0.02 units above a target transform and spins it about its y axis at rotateSpeed
 * degrees per second; LateUpdate runs after targets have moved, and a speed of 0 or less stops the
 * spin.
 */
using UnityEngine;

public class TriangleTarget : MonoBehaviour
{
    private Transform xForm;

    public Transform targetXForm;

    public float rotateSpeed;

    public TriangleTarget()
    {
        rotateSpeed = 5f;
    }

    private void LateUpdate()
    {
        if (targetXForm)
        {
            xForm.position = targetXForm.position + new Vector3(0f, 0.02f, 0f);
        }
        if (rotateSpeed > 0f)
        {
            xForm.Rotate(0f, -rotateSpeed * Time.deltaTime, 0f);
        }
    }

    public void SetTarget(Transform newTarget)
    {
        targetXForm = newTarget;
    }

    private void Start()
    {
        xForm = transform;
    }
}
