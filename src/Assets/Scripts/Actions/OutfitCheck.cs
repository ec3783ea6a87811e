/*
 * Branches on whether the saved outfit slot chosen in the inspector has a positive value.
 * UpgradeOutfit overwrites that slot with an OutfitInfo built from 17, refreshes the inventory
 * outfit, unlocks the achievement and schedules a save.
 */
using UltEvents;
using UnityEngine;

public sealed class OutfitCheck : MonoBehaviour
{
    [SerializeField] private UltEvent withOutfit;
    [SerializeField] private UltEvent withoutOutfit;
    [SerializeField, Range(1, 2)] private byte outfit = 1;

    public void CheckOutfit() 
    { 
        if(Savegame.self.outfitInfos[outfit].value > 0)
        {
            withOutfit.Invoke();
        }
        else
        {
            withoutOutfit.Invoke();
        }
    }

    public void UpgradeOutfit()
    {
        Savegame.self.outfitInfos[outfit] = new OutfitInfo(17);
        Inventory.RefreshOutfit();
        AchievementManager.Unlock(Achievement.Outfit);
        PlayerInfo.ScheduleSave();
    }
}
