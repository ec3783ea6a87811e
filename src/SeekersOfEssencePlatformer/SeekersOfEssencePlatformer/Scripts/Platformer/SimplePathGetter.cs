/*
 * Returns the next path index set in the inspector.
 */
using UnityEngine;

public sealed class SimplePathGetter : PathGetter
{
    [SerializeField] private uint _nextPath;
    public override uint nextPath => _nextPath;
}
