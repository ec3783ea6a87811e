/*
 * Physics helper for a carried object. While it touches an EssenceObject whose essence is lava, it
 * fires lavaCollision and, if autoRespawn is on, jumps back to its start plus an offset. While it
 * rests on Ground with movement points, its velocity is set from those points every physics step
 * and its child is sunk by sinkAmount.
 */
using UnityEngine;

public sealed class MovingObject : MonoBehaviour
{
    [SerializeField]
    private float sinkAmount;

    [SerializeField]
    private GameObject child;

    [SerializeField]
    private Essence lava;

    [SerializeField]
    private bool autoRespawn = true;

    [SerializeField]
    private UltEvents.UltEvent lavaCollision;

    [SerializeField]
    private Vector3 respwanOffset;

    Vector3 startPosition;

    void Start()
    {
        // Captured once at Start, so respawns return to where the object began.
        startPosition = gameObject.transform.position;
    }

    void OnCollisionStay(Collision collision)
    {
        EssenceObject col = collision.gameObject.GetComponent<EssenceObject>();
        if (col)
        {
            if (col.currentEssence == lava)
            {
                lavaCollision.Invoke();
                if (autoRespawn)
                {
                    ObjectRespawn();
                }
            }
        }

        Ground g = collision.gameObject.GetComponent<Ground>();
        if (g)
        {
            Transform[] points = g.movementPoints;
            if (points.Length != 0)
            {
                // The velocity is overwritten, not added to, so the ground's point group fully
                // drives motion during contact.
                GetComponent<Rigidbody>().velocity = PointGroup.Make(points).ComputePointVelocity(transform.position);
                if (child.transform.position.y != -sinkAmount)
                {
                    child.transform.localPosition = Vector3.up * -sinkAmount;
                }
            }
        }
    }




    public void ObjectRespawn()
    {
        transform.position = startPosition + respwanOffset;
    }
}
