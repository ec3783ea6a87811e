/*
 * Switches the essence kinds of one EssenceRegion while this object is outside mainRegion. Awake
 * searches the EssenceRegion components on correspondingMainCycler for the one whose first essence
 * is on this object and keeps its original kinds. Leaving the main region swaps in
 * switchEssenceList, entering restores the originals, and each swap resets the cycle index.
 */
using UnityEngine;

public sealed class RegionChanger : MonoBehaviour
{
    [SerializeField] private GameObject correspondingMainCycler;
    [SerializeField] private BoxCollider mainRegion;
    [SerializeField] private Essence[] switchEssenceList;

    private Essence[] baseEssenceKinds;
    private EssenceRegion essenceRegion;
    
    private void Awake() => FindEssenceRegion();

    private void FindEssenceRegion()
    {
        var regionList = correspondingMainCycler.GetComponents<EssenceRegion>();
        foreach (var region in regionList)
        {
            // If several regions match, the last match is kept.
            if (region.essences[0].gameObject == gameObject)
            {
                essenceRegion = region;
                baseEssenceKinds = essenceRegion.kinds;
            }
        }
    }

    private void SwitchRegion(bool newRegion)
    {
        essenceRegion.kinds = newRegion ? switchEssenceList : baseEssenceKinds;
        essenceRegion.ResetCycleIndex();
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == mainRegion.gameObject)
        {
            SwitchRegion(true);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == mainRegion.gameObject)
        {
            SwitchRegion(false);
        }
    }
}
