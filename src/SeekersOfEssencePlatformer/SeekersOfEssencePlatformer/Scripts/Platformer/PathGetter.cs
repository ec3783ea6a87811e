using UnityEngine;

public abstract class PathGetter : MonoBehaviour
{
    /// <summary>
    /// An index into PathSwitcher's paths for the path that follows the current one.
    /// </summary>
    public abstract uint nextPath { get; }
}
