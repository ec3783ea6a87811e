/*
 * Pulls one rigidbody toward this object every physics step, turning off its gravity while held
 * and back on when dropped.
 */
using UnityEngine;

public sealed class Traktor : MonoBehaviour
{
    [SerializeField]
    private Rigidbody pulled = null;

    [SerializeField]
    private float strength = 1.0f;

    void FixedUpdate()
    {
        if(pulled == null) { return; }

        float dt = Time.fixedDeltaTime;
        var dpos = transform.position - pulled.position;

        // The velocity change per step is (offset times strength minus velocity) times dt, a
        // spring with damping. With the body 2 units away, strength 1, at rest and dt 0.02, the
        // velocity rises by 0.04.
        pulled.AddForce(dpos * strength * dt - pulled.velocity * dt, ForceMode.VelocityChange);
    }

    public void Pull(DynamicBody pullable)
    {
        // A body that is already held is kept; a new one is taken only when nothing is held.
        if(pulled == null)
        {
            pulled = pullable.GetComponent<Rigidbody>();
        }

        if(pulled)
        {
            pulled.useGravity = false;
        }
    }

    public void Drop()
    {
        if(pulled)
        {
            pulled.useGravity = true;
        }

        pulled = null;
    }
}
