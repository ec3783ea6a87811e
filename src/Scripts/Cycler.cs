/*
 * Calls Cycle on each SphereRegion in the sibling RegionProperties, and does nothing if that
 * component or its list is missing.
 */
using UnityEngine;

[RequireComponent(typeof(RegionProperties))]
public class Cycler : MonoBehaviour {
    protected RegionProperties properties;
    SphereRegion[] regions;

    void Awake() {
        properties = GetComponent<RegionProperties>();
    }
    public void Cycle() {
        if (!properties) return;
        if (properties.regions == null) return;
        foreach (SphereRegion region in properties.regions) {
            region.Cycle();
        }
    }
}
