/*
 * Base for regions made of the sphere colliders in RegionProperties, cycling through stateCount
 * states. Start waits one fixed update, then runs Init, OnCycle and Refresh. Cycle and
 * ResetCycleIndex change cycleIndex and run OnCycle and Refresh again.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(RegionProperties))]
public abstract class SphereRegion : MonoBehaviour
{
    protected uint cycleIndex { get; private set; }
    protected RegionProperties properties { get; set; }
    protected abstract uint stateCount { get; }

    public abstract void Apply();

    protected abstract void OnCycle();

    protected abstract void Refresh();

    public SphereCollider[] colliders { get => properties.colliders; }

    private void Awake()
    {
        properties = GetComponent<RegionProperties>();
    }

    protected virtual void Init() { }

    /// <summary>
    /// A point is inside if it lies strictly closer than the radius to any collider's world centre.
    /// The radius is used unscaled, and destroyed entries are skipped.
    /// </summary>
    public bool Contains(Vector3 point)
    {
        if (properties.colliders == null)
        {
            return false;
        }
        foreach (SphereCollider collider in properties.colliders)
        {
            if (collider)
            {
                float distance = (collider.transform.position + collider.transform.rotation * collider.center - point).magnitude;
                if (distance < collider.radius)
                {
                    return true;
                }
            }
        }
        return false;
    }

    protected IEnumerator Start()
    {
        yield return Utilities.yieldFixedUpdate;
        Init();
        OnCycle();
        Refresh();
    }
    
    public void Cycle()
    {
        // Wraps to 0, so with stateCount 3 the index goes 0, 1, 2, 0.
        if (++cycleIndex >= stateCount)
        {
            cycleIndex = 0;
        }
        OnCycle();
        Refresh();
    }

    public void ResetCycleIndex()
    {
        cycleIndex = 0;
        OnCycle();
        Refresh();
    }
}
