/*
 * Mirrors the object on its local x scale whenever its movement along its own right axis changes
 * between leftward and not leftward since the previous frame.
 */
using UnityEngine;

public class GeistLookDirection : MonoBehaviour
{
    private Vector3 previousPosition;
    private bool previousSideVelocity;

    private void Start() => previousPosition = transform.position;

    private void Update()
    {
        var projectionLength = Vector3.Dot(transform.position - previousPosition, transform.right);
        // Zero movement counts as not leftward, so stopping after moving left also flips the
        // scale.
        var sideVelocity = projectionLength < 0;

        if (sideVelocity != previousSideVelocity)
        {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
        previousPosition = transform.position;
        previousSideVelocity = sideVelocity;
    }
}
