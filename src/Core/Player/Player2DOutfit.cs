/*
 * Hands the material set at the savegame's current outfit index to the linked Player2D.
 */
using UnityEngine;

public sealed class Player2DOutfit : OutfitSetter
{
    [SerializeField] private Player2D player2D;
    [SerializeField] private Player2DMaterials[] materials;
    
    public sealed override void RefreshOutfit()
    {
        player2D.RefreshOutfit(materials[ (int) Savegame.self.currentOutfit ]);
    }
}
