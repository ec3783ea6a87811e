/*
 * Chooses the next path from the DirectionChecker on the same object. It returns nextLeft for
 * Left, nextRight for Right, and index 0 for any other direction.
 */
using UnityEngine;

[RequireComponent(typeof(DirectionChecker))]
public sealed class SwitchingPathGetter : PathGetter
{
    private DirectionChecker checker;

    [SerializeField] private uint nextLeft;
    [SerializeField] private uint nextRight;
    
    private void Awake()
    {
        checker = GetComponent<DirectionChecker>();
    }

    public override uint nextPath => checker.currentDirection switch
    {
        HorizontalDirection.Left => nextLeft,
        HorizontalDirection.Right => nextRight,
        _ => 0
    };
}
