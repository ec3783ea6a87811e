/*
 * Stretches a box collider between two endpoints along the object's right axis and shortens it
 * when something collides with it. Start raycasts both ways to find the endpoints,
 * OnCollisionEnter moves one endpoint to the colliding object, and both then call
 * RecalculateCollider to recenter, rotate and resize the box.
 */
using UnityEngine;

public sealed class BlockingCollider : MonoBehaviour
{
    [SerializeField]
    private float maxRange;
    [SerializeField]
    private AnimatedPlayer blocker;
    private BoxCollider col;
    private Vector3 start;
    private Vector3 end;

    private void Start()
    {
        col = GetComponent<BoxCollider>();

        int layerMask = (1 << 0 | 1 << 16);

        end = start = transform.position;
        // Without a hit inside maxRange an endpoint falls back to half of maxRange, so maxRange 10
        // with no hits on either side gives a 10 unit span.
        this.start += transform.right.normalized * (Physics.Raycast(transform.position, transform.right, out RaycastHit hitLeft, maxRange, layerMask) ? hitLeft.distance : (maxRange / 2f));
        this.end -= transform.right.normalized * (Physics.Raycast(transform.position, -transform.right, out RaycastHit hitRight, maxRange, layerMask) ? hitRight.distance : (maxRange / 2f));
        
        RecalculateCollider();
    }

    private void RecalculateCollider()
    {
        var edge = end - start;
        transform.position = new Vector3((start + edge / 2).x, transform.position.y, (start + edge / 2).z);
        float angleToUp = Vector2.Angle(new Vector2(edge.x, edge.z), new Vector2(transform.forward.x, transform.forward.z));
        float angleToRight = 90 - angleToUp;
        transform.rotation *= Quaternion.Euler(0, -angleToRight, 0);
        col.size = new Vector3(edge.magnitude / transform.localScale.x, col.size.y, col.size.z);
    }

    private void OnCollisionEnter(Collision info)
    {
        if (info.collider.GetComponent<Damageable>())
            return;
        var infoPos = info.transform.position;
        // A negative signed angle puts the object clockwise of the blocker's facing, seen from
        // above, which moves start; otherwise end moves.
        if (Vector2.SignedAngle(new Vector2(blocker.transform.forward.x, blocker.transform.forward.z), new Vector2(infoPos.x - blocker.transform.position.x, infoPos.z - blocker.transform.position.z)) < 0)
            start = infoPos;
        else
            end = infoPos;
        RecalculateCollider();
    }
}
