using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives a collider ground options; inside an essence region the region's options apply.
/// </summary>
public sealed class Ground : MonoBehaviour
{
    [SerializeField] private GroundOptions options;

    /// <summary>Points along which the ground carries what stands on it (see GroundOptions.move).</summary>
    public Transform[] movementPoints = new Transform[0];

    public SphereRegion region { get; set; }
    public GroundOptions regionOptions { get; set; }

    private readonly List<Utilities.Call> calls = new List<Utilities.Call>();

    public GroundOptions standardOptions => options ? options : PlayerInfo.settings.defaultGround;

    /// <summary>
    /// The options at a point of the ground.
    /// </summary>
    public GroundOptions GetOptions(Vector3 point)
    {
        if (region && regionOptions && region.isActiveAndEnabled && region.Contains(point))
        {
            return regionOptions;
        }
        return standardOptions;
    }

    /// <summary>
    /// Sets the standard options and tells those who listen.
    /// </summary>
    public void SetGroundOptions(GroundOptions newOptions)
    {
        options = newOptions;
        foreach (Utilities.Call call in calls.ToArray())
        {
            call();
        }
    }

    public void AddCall(Utilities.Call call)
    {
        calls.Add(call);
    }

    public void RemoveCall(Utilities.Call call)
    {
        calls.Remove(call);
    }
}
