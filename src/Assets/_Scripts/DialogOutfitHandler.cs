/*
 * Gives the renderer the current outfit's version of its material while the component is enabled
 * and restores the original on disable. The material name is searched first in the Ruffy sprites
 * and then in the BaerGruen animation info's context-specific list. The found index then selects
 * the same slot in the asset for Savegame.self.currentOutfit. Outfits 1 and 2 load the OutfitRot0
 * or OutfitBlau0 assets, and other values change nothing.
 */
using UnityEngine;

public class DialogOutfitHandler : MonoBehaviour
{
    public Renderer renderer;
    /// <summary>
    /// Captured in Awake, before any outfit swap, so that OnDisable can put it back.
    /// </summary>
    private Material originalMaterial;

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
        originalMaterial = renderer.material;
    }

    private void OnEnable()
    {
        UpdateOutfitOnDialogStart();
    }

    private void UpdateOutfitOnDialogStart()
    {
        // Unity appends " (Instance)" to instantiated material names; removing it lets the name
        // match the asset materials.
        string materialName = renderer.material.name.Replace(" (Instance)", "");

        CharacterSprites outfitSprites = Resources.Load<CharacterSprites>("Characters/Ruffy");
        PlayerAnimationInfo playerAnimationInfo = Resources.Load<PlayerAnimationInfo>("Outfits/BaerGruenAnimationInfo");

        if (outfitSprites == null || playerAnimationInfo == null)
        {
            return;
        }

        // A sprite match takes priority, and the animation-info list is searched only when none is
        // found. isSprite records which list the index belongs to.
        int index = FindMaterialIndex(outfitSprites, materialName);
        bool isSprite = (index != -1);

        if (!isSprite)
        {
            index = FindMaterialIndex(playerAnimationInfo.contextSpecific, materialName);
        }

        if (index != -1)
        {
            switch (Savegame.self.currentOutfit)
            {
                case 0:
                    // Outfit 0 reuses the already loaded Ruffy sprites, so a context-specific
                    // match changes nothing here.
                    if (isSprite && index < outfitSprites.sprites.Length)
                    {
                        renderer.material = outfitSprites.sprites[index].material;
                    }
                    break;
                case 1:
                    if (isSprite)
                    {
                        outfitSprites = Resources.Load<CharacterSprites>("Characters/OutfitRot0");
                        // The index is bounds-checked because the outfit asset may hold fewer
                        // entries than the list it was found in; for example, index 5 in a
                        // four-entry list is skipped.
                        if (outfitSprites != null && index < outfitSprites.sprites.Length)
                        {
                            renderer.material = outfitSprites.sprites[index].material;
                        }
                    }
                    else
                    {
                        playerAnimationInfo = Resources.Load<PlayerAnimationInfo>("Outfits/OutfitRot0AnimationInfo");
                        if (playerAnimationInfo != null && index < playerAnimationInfo.contextSpecific.Length)
                        {
                            renderer.material = playerAnimationInfo.contextSpecific[index].material;
                        }
                    }
                    break;
                case 2:
                    if (isSprite)
                    {
                        outfitSprites = Resources.Load<CharacterSprites>("Characters/OutfitBlau0");
                        if (outfitSprites != null && index < outfitSprites.sprites.Length)
                        {
                            renderer.material = outfitSprites.sprites[index].material;
                        }
                    }
                    else
                    {
                        playerAnimationInfo = Resources.Load<PlayerAnimationInfo>("Outfits/OutfitBlau0AnimationInfo");
                        if (playerAnimationInfo != null && index < playerAnimationInfo.contextSpecific.Length)
                        {
                            renderer.material = playerAnimationInfo.contextSpecific[index].material;
                        }
                    }
                    break;
            }
        }
        else
        {
            Debug.LogError("Material wurde weder in Ruffy noch in BaerGruenAnimationInfo gefunden.");
        }
    }

    /// <summary>
    /// Returns the first entry whose material name equals materialName, or -1; duplicate names
    /// resolve to the lowest index.
    /// </summary>
    private int FindMaterialIndex(CharacterSprites outfitSprites, string materialName)
    {
        for (int i = 0; i < outfitSprites.sprites.Length; i++)
        {
            if (outfitSprites.sprites[i].material.name == materialName)
            {
                return i;
            }
        }
        return -1;
    }

    private int FindMaterialIndex(AnimationSettings[] contextSpecific, string materialName)
    {
        for (int i = 0; i < contextSpecific.Length; i++)
        {
            if (contextSpecific[i].material.name == materialName)
            {
                return i;
            }
        }
        return -1;
    }

    private void OnDisable()
    {
        renderer.material = originalMaterial;
    }
}
