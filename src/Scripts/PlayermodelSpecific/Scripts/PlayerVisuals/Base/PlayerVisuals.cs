/*
 * Abstract contract for a player model's visual reactions, covering animation state changes,
 * charge, blinking, idle, climbing effects, contextual animations and the cursor's spawn point.
 * Movement code drives these members, for example Walker calls UpdateRunSpeed and PlayContextual.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class PlayerVisuals : MonoBehaviour
{
    public abstract void OnDamage();

    public abstract void OnStun();

    public abstract void OnFly();

    public abstract void OnStomp();

    public abstract void OnSit();

    public abstract void OnPunch();

    public abstract void OnSpin();

    public abstract void OnClimb();

    public abstract bool canBrake { get; }

    public abstract void OnApply();

    public abstract void OnScan();

    public abstract void OnTarget();

    public abstract void OnFall();

    public abstract void OnGrind();

    public abstract void OnWalk();

    public abstract void OnBrake();

    public abstract void OnSwim();

    public abstract void SetCharge(float charge);

    public abstract void SetBlink(bool blink);

    public abstract void OnStartIdle(Player player = null);

    public abstract void OnStopIdle();

    /// <summary>
    /// Walker passes the length of absoluteMovement, and only while the player is not climbing, has
    /// move input and is not resetting peace.
    /// </summary>
    public abstract void UpdateRunSpeed(float runSpeedRatio);

    public abstract void UpdateClimbEffects(float speedFactor);

    public abstract void OnStartClimbing(Vector3 climbNormal);

    public abstract void OnStopClimbing();

    public abstract Vector3 CursorSpawnPosition();

    public abstract void PlayContextual(uint index);
}
