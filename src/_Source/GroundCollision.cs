using UltEvents;
using UnityEngine;

/// <summary>
/// Handles collision with Ground components.
/// </summary>
public class GroundCollision : MonoBehaviour
{
    [SerializeField] private float swimDepth = 0.5f;
    [SerializeField] private float sinkDuration = 1;
    [SerializeField] private float sinkDeath = 1;
    [SerializeField] private bool damageable = true;
    [SerializeField] private Transform sinkTransform = null;
    [SerializeField] private UltEvent onDamage = null;
    private Ground currentGround;
    private float currentSinkDepth;
    private Coroutine sinking;

    /// <summary>
    /// Change current damageable status.
    /// </summary>
    public void SetDamagealbe(bool damageable)
    {
        this.damageable = damageable;

        // Turning damage back on while already standing on damage ground fires the damage event at
        // once, because no new collision will arrive to trigger it.
        if (damageable && currentGround && currentGround.standardOptions.type == GroundOptions.Type.Damage)
        {
            onDamage.Invoke();
        }
    }

    /// <summary>
    /// Unity callback: On collision with other colliders, manage Ground components.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        Ground ground = collision.transform.GetComponent<Ground>();

        // If collided object does not have a Ground component, exit
        if (!ground)
            return;

        // If same ground as current, exit
        if (ground == currentGround)
            return;

        // If there is a current ground, unlink it from refreshing
        if (currentGround)
            currentGround.RemoveCall(RefreshGround);

        // Set new ground
        currentGround = ground;

        // Link new ground to refreshing
        currentGround.AddCall(RefreshGround);

        // Refresh for the current ground
        RefreshGround();
    }

    /// <summary>
    /// Unity callback: When exiting a collision, reset sinking for old ground.
    /// </summary>
    public void OnCollisionExit(Collision collision)
    {
        Ground ground = collision.transform.GetComponent<Ground>();

        // If collided object does not have a Ground component, exit
        if (!ground)
            return;

        // If ground did not get into the current collision, exit
        if (ground != currentGround)
            return;

        // Unlink ground from recieving calls
        currentGround.RemoveCall(RefreshGround);

        // Set ground to null
        currentGround = null;

        // Stop sinking
        StopSink();
    }

    /// <summary>
    /// Refresh the ground to new circumstances.
    /// </summary>
    private void RefreshGround()
    {
        // Runs when a ground is entered and whenever the linked ground calls back. StartSink keeps
        // currentSinkDepth, so a switch from swim to sink ground carries on from the current
        // depth.
        switch (currentGround.standardOptions.type)
        {
            // On sink ground, start death sinking
            case GroundOptions.Type.Sink:
                StartSink(DeathSinking());
                break;

            // On swim ground, start regular sinking
            case GroundOptions.Type.Swim:
                StartSink(SwimSinking());
                break;

            // On damage ground, start damaging if damageable, otherwise start regular sinking
            case GroundOptions.Type.Damage:
                if (damageable)
                {
                    onDamage.Invoke();
                }
                else
                {
                    StartSink(SwimSinking());
                }
                    break;

            // On any other ground, stop all sinking
            default:
                StopSink();
                break;
        }
    }

    /// <summary>
    /// Forcefully stop sinking by stopping sinking coroutines and set sinking amount to 0.
    /// </summary>
    private void StopSink()
    {
        // The depth is reset and the sink object is moved back at once, not gradually.
        if (sinking != null)
            StopCoroutine(sinking);
        sinking = null;
        currentSinkDepth = 0;
        RefreshSink();
    }

    /// <summary>
    /// Start a new sink by first stopping any other sinking coroutines.
    /// </summary>
    private void StartSink(System.Collections.IEnumerator sink)
    {
        // If still sinking, stop sinking first
        if (sinking != null)
        {
            StopCoroutine(sinking);
        }

        // Stopping first ensures only one coroutine ever writes currentSinkDepth.
        sinking = StartCoroutine(sink);
    }

    /// <summary>
    /// Set the position of the sink object to sink depoth.
    /// </summary>
    private void RefreshSink()
    {
        // The offset is in world space, straight down from this object regardless of its rotation.
        sinkTransform.position = transform.position + Vector3.down * currentSinkDepth;
    }

    /// <summary>
    /// Sink the sink object to swim depth.
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator SwimSinking()
    {
        while (true)
        {
            // Add sink time to sinking depth
            currentSinkDepth += Time.fixedDeltaTime / sinkDuration;

            // If not sunk to swim depth, continue sinking
            if (currentSinkDepth < swimDepth)
            {
                RefreshSink();
                yield return Utilities.yieldFixedUpdate;
                continue;
            }
            break;
        }

        // Set sinking depth to swim depth first
        currentSinkDepth = swimDepth;
        RefreshSink();
        // Clearing the handle stops later StopSink or StartSink calls from stopping a coroutine
        // that has already finished.
        sinking = null;
    }

    /// <summary>
    /// Sink the sink object until death depth and destroy this GameObject.
    /// </summary>
    private System.Collections.IEnumerator DeathSinking()
    {
        while (true)
        {
            currentSinkDepth += Time.fixedDeltaTime / sinkDuration;

            // If not sunk to death depth
            if (currentSinkDepth < sinkDeath)
            {
                // Continue sinking
                RefreshSink();
                yield return Utilities.yieldFixedUpdate;
                continue;
            }
            break;
        }

        // Destroy this object
        Destroy(gameObject);
        sinking = null;
    }

    /// <summary>
    /// Unity callback: Make sure to unlink all calls.
    /// </summary>
    public void OnDestroy()
    {
        // Unlinks this component so the ground never calls back into a destroyed component.
        if (currentGround)
            currentGround.RemoveCall(RefreshGround);
    }
}
