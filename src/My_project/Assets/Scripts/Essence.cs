/*
 * Describes one essence kind: its sprite sets, an optional explosion effect, a damage flag and
 * optional apply and unapply callbacks.
 */
using UnityEngine;

public sealed class Essence : MonoBehaviour
{
    [System.Serializable] public class SpriteSet
    {
        public Sprite basis = null;
        public Sprite left = null;
        public Sprite center = null;
        public Sprite right = null;
        public Sprite[] animated = null;
        public float animationDuration = 1;
    }

    public SpriteSet colored = null;
    public GameObject explosionEffect = null;

    [Range(0, 60), Tooltip("Zero means infinite")]
    public float explosionLifetime = 0.0f;

    public bool damage = false;

    public ApplyCall applyCall = null;
    public UnapplyCall unapplyCall = null;

    /// <summary>
    /// first is handed to the callback unchanged.
    /// </summary>
    public void Apply(EssenceObject applyObject, bool first)
    {
        // The callbacks are optional; with none assigned, Apply and Unapply do nothing.
        if (applyCall != null)
            applyCall(applyObject, first);
    }

    public void Unapply(EssenceObject applyObject)
    {
        if (unapplyCall != null)
            unapplyCall(applyObject);
    }


    public delegate void ApplyCall(EssenceObject applyObject, bool first);
    public delegate void UnapplyCall(EssenceObject applyObject);

    public bool isScannable = true;
    public string clip = "PreviewWasser";
}
