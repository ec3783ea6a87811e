/*
 * In Awake, puts the object on the "No Clipping" layer, turns on the HIDE_NEAR keyword in every
 * child renderer's materials, and calls HideNear on each child EssenceObject.
 */
using UnityEngine;

public sealed class ObjectHider : MonoBehaviour {
    private void Awake() {
        Utilities.SetLayer(gameObject, "No Clipping", true);
        foreach(var rend in GetComponentsInChildren<Renderer>())
            foreach(var mat in rend.materials)
                mat.EnableKeyword("HIDE_NEAR");
        foreach(var essence in GetComponentsInChildren<EssenceObject>())
            essence.HideNear();
    }
}
