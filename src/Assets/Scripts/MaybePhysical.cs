/*
 * Base for movers that work with or without a Rigidbody. With one, moves go through MovePosition
 * and MoveRotation and timing uses the fixed step; without one, the transform is set directly and
 * frame timing is used.
 */
using UnityEngine;

public abstract class MaybePhysical : MonoBehaviour
{
    new Rigidbody rigidbody;
    protected Transform _myTransform;

    /// <summary>
    /// A subclass that declares its own Awake must call this one, or the cached fields stay null.
    /// </summary>
    protected void Awake()
    {
        _myTransform = transform;
        rigidbody = GetComponent<Rigidbody>();
    }

    protected void SetPosition(Vector3 position)
    {
        if (rigidbody == null)
        {
            _myTransform.position = position;
        }
        else
        {
            rigidbody.MovePosition(position);
        }
    }

    protected void SetRotation(Quaternion rotation)
    {
        if (rigidbody == null)
        {
            _myTransform.rotation = rotation;
        }
        else
        {
            rigidbody.MoveRotation(rotation);
        }
    }

    /// <summary>
    /// Coroutines yield this between steps: the fixed-update wait with a Rigidbody, or null for the
    /// next frame.
    /// </summary>
    protected YieldInstruction yieldUpdate => rigidbody ? Utilities.yieldFixedUpdate : null;
    protected float updateTime => rigidbody ? Time.fixedTime : Time.time;
    protected float updateDeltaTime => rigidbody ? Time.fixedDeltaTime : Time.deltaTime;
}
