/*
 * Sets this object's mesh material to match the saved current outfit, where 0, 1 and 2 map to the
 * green, red and blue materials. It updates in Start and again each time the renderer becomes
 * visible, and UpdateMaterial is public so others can call it. An unknown outfit or an unassigned
 * material logs an error and keeps the current material.
 */
using UnityEngine;

public class PipePortalOutfitHandler : MonoBehaviour
{
    [Header("Materialpfade für die Varianten")]
    [SerializeField] private Material greenMaterial;
    [Header("Materialpfade für die Varianten")]
    [SerializeField] private Material redMaterial;
    [Header("Materialpfade für die Varianten")]
    [SerializeField] private Material blueMaterial;

    MeshRenderer meshRenderer;
    private int currentOutfit;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();

        if (meshRenderer == null)
        {
            Debug.LogError("Kein MeshRenderer an diesem Objekt gefunden!");
            return;
        }

        UpdateMaterial();
    }

    public void UpdateMaterial()
    {
        currentOutfit = Savegame.self.currentOutfit;

        switch (currentOutfit)
        {
            case 0: // Grün
                SetMaterial(greenMaterial, "Grün");
                break;

            case 1: // Rot
                SetMaterial(redMaterial, "Rot");
                break;

            case 2: // Blau
                SetMaterial(blueMaterial, "Blau");
                break;

            default:
                Debug.LogError("Unbekanntes Outfit! Standardmaterial wird beibehalten.");
                break;
        }
    }

    private void SetMaterial(Material material, string colorName)
    {
        if (material == null)
        {
            Debug.LogError($"Material für die Farbe {colorName} wurde nicht zugewiesen!");
            return;
        }

        // Assigning material gives this renderer its own material instance instead of changing the
        // shared asset.
        meshRenderer.material = material;
    }

    /// <summary>
    /// Refreshing when visible picks up outfit changes made while the object was off screen.
    /// </summary>
    void OnBecameVisible()
    {
        UpdateMaterial();
    }
}
