/*
 * Switches the race enemy between walking and standing, so the animation set and the AxisRotator
 * follow the flag passed to SetWalking.
 */
using UnityEngine;

public sealed class EnemyRaceInput : MonoBehaviour
{
    [SerializeField] private FlipSprites enemy;
    [SerializeField] private FlipSpritesAnimationSet walkingAnimations;
    [SerializeField] private FlipSpritesAnimationSet standingAnimations;
    [SerializeField] private AxisRotator axisRotator;
    [SerializeField] private Transform enterPosition;
    [SerializeField] private Transform exitPosition;
    
    private bool isWalking;
    
    /// <summary>
    /// Each enable puts the enemy back at the entry point and standing.
    /// </summary>
    private void OnEnable()
    {
        enemy.transform.position = enterPosition.position;
        SetWalking(false);
    }

    public void SetWalking(bool walking)
    {
        enemy.Animate(walking ? walkingAnimations : standingAnimations, true);
        isWalking = walking;
        axisRotator.enabled = walking;
    }

    /// <summary>
    /// Only moves the enemy and clears the flag, so the animation and rotator keep whatever
    /// SetWalking last set.
    /// </summary>
    public void LeaveWheelRoller()
    {
        enemy.transform.position = exitPosition.position;
        isWalking = false;
    }
}
