/*
 * Holds a horizontal direction set through SetDirection, which SwitchingPathGetter reads to choose
 * the next path.
 */
using UnityEngine;

public sealed class DirectionChecker : MonoBehaviour
{
    public HorizontalDirection currentDirection;

    public void SetDirection(HorizontalDirection direction)
    {
        currentDirection = direction;
    }
}
