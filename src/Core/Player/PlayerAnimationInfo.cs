/*
 * Per-character animation asset: single settings for climbing, scan, apply, target, damage, spin
 * and swim, an array of context-specific entries, and flip-sprite sets for idle, movement, attack,
 * stun, stomp, fly and grind.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character/Animation Info")]
public sealed class PlayerAnimationInfo : ScriptableObject
{
    public AnimationSettings climbing, scan, apply, target, damage, spin, swim;
    public AnimationSettings[] contextSpecific;

    public FlipSpritesAnimationSet 
        idleAnimationSet, 
        specialIdleAnimationSet, 
        customIdleAnimationSet, 
        walkAnimationSet, 
        brakeAnimationSet, 
        fallAnimationSet, 
        attackAnimationSet, 
        stunAnimationSet, 
        stompStartAnimationSet,
        stompEndAnimationSet,
        flyAnimationSet,
        grindAnimationSet;
}
