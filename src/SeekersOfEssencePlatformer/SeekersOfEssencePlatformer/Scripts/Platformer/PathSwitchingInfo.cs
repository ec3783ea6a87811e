/*
 * Per-path data for PathSwitcher: the required PathCreator cached in Awake, the next-path getter,
 * the save goal and the speed changes.
 */
using PathCreation;
using UnityEngine;

[RequireComponent(typeof(PathCreator))]
public sealed class PathSwitchingInfo : MonoBehaviour
{
    public PathCreator creator { get; private set; }
    
    public PathGetter pathGetter;
    public SaveLocation goal;
    public PathSwitcher.SpeedChanges speedChanges;

    private void Awake()
    {
        creator = GetComponent<PathCreator>();
    }
}
