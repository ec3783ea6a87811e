/*
 * Loads the PlayerAnimationInfo for the saved outfit from Resources and passes it to the visuals.
 * Outfit 0 uses a fixed asset and returns early, so it skips UnloadUnusedAssets. Outfit 1 loads
 * "Outfits/OutfitRot0AnimationInfo", and other numbers leave the colour empty.
 */
using UnityEngine;

[RequireComponent(typeof(FlipSpritePlayerVisuals))]
public sealed class FlipSpritePlayerVisualsOutfitSetter : OutfitSetter
{
    private FlipSpritePlayerVisuals visuals;

    private void Awake()
    {
        visuals = GetComponent<FlipSpritePlayerVisuals>();
    }

    public sealed override void RefreshOutfit()
    {
        string color = "";
        switch (Savegame.self.currentOutfit)
        {
            case 0:
                visuals.SwitchAnimationInfo(Resources.Load<PlayerAnimationInfo>("Outfits/BaerGruenAnimationInfo"));
                return;
            case 1:
                color = "Rot";
                break;
            case 2:
                color = "Blau";
                break;
        }

        int wearingSet = 0;
        visuals.SwitchAnimationInfo(Resources.Load<PlayerAnimationInfo>($"Outfits/Outfit{color}{wearingSet}AnimationInfo"));
        PlayerInfo.UnloadUnusedAssets();
    }
}
