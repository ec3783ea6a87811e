using UnityEngine;

/// <summary>
/// Bei diesem Player dreht sich der Player immer so, dass er das absolute Movement in die vorder Richtung ist.
/// </summary>
public sealed class FloatingPlayer : Player
{
    [SerializeField]
    private float speed = 4f;
    [SerializeField]
    private float rotationSpeed = 1f;

    public sealed override bool isGrounded => false;

    private void FixedUpdate()
    {
        UpdateDevices();
        // Without input there is neither movement nor turning.
        if (!moveInput)
            return;


        Vector3 direction = absoluteMovement.normalized;

        // Moves only when facing within about 2.6 degrees of the input direction. Otherwise it
        // turns at rotationSpeed radians per second. The step scales with the input's magnitude.
        if (Vector3.Dot(transform.forward, direction) > .999f)
            transform.position += absoluteMovement * Time.fixedDeltaTime * speed;
        else
            transform.forward = Vector3.RotateTowards(transform.forward, direction, Time.fixedDeltaTime * rotationSpeed, 0);
    }
}
