/*
 * Enemy that sets its movement speed from an inspector value when the animated player initializes.
 */
using UnityEngine;

public sealed class SimpleEnemy : AnimatedPlayer
{
    [SerializeField] private PlayerUtilities.Speed _speed;

    protected sealed override void InitAnimatedPlayer()
    {
        speed = _speed;
    }
}
