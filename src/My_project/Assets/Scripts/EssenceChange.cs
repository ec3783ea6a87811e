/*
 * Base component for what one essence does to an object: it swaps renderer materials and ground
 * options, then calls virtual hooks that subclasses override for extra effects. Components gathers
 * the affected renderers, grounds, attackers, entities and bodies. Init fills any empty list from
 * the object's own components. Unapply clears the materials and restores the default ground
 * options before calling its hook.
 */
using UnityEngine;

public class EssenceChange : MonoBehaviour
{
    [System.Serializable] public struct Components
    {
        public Renderer[] renderers;
        public Ground[] grounds;
        public Attacker[] attackers;
        public Entity[] entities;
        public DynamicBody[] bodies;

        /// <summary>
        /// Lists already set in the inspector are kept; only the empty ones are filled from obj's
        /// own components.
        /// </summary>
        public void Init(GameObject obj)
        {
            if (renderers.Length == 0)
                renderers = obj.GetComponents<Renderer>();
            if (grounds.Length == 0)
                grounds = obj.GetComponents<Ground>();
            if (attackers.Length == 0)
                attackers = obj.GetComponents<Attacker>();
            if (entities.Length == 0)
                entities = obj.GetComponents<Entity>();
            if (bodies.Length == 0)
                bodies = obj.GetComponents<DynamicBody>();
        }
    }

    public Essence kind;
    public bool autoReset;
    /// <summary>
    /// A negative value means auto reset uses the global essence time limit.
    /// </summary>
    public float customResetDuration = -1;
    public Material[] materials;
    public GroundOptions groundOptions;

    public void ApplyEssenceChange(Components components, bool hideNear)
    {
        foreach (Renderer renderer in components.renderers)
        {
            if (renderer && materials != null)
            {
                renderer.materials = materials;
            }

            // hideNear turns on the HIDE_NEAR keyword in each renderer's materials after they are
            // replaced.
            if (hideNear)
            {
                foreach (var mat in renderer.materials)
                {
                    mat.EnableKeyword("HIDE_NEAR");
                }
            }
        }

        // With no groundOptions set, the grounds get the global default.
        var newOptions = groundOptions ?? PlayerInfo.settings.defaultGround;
        foreach(Ground ground in components.grounds)
        {
            ground.SetGroundOptions(newOptions);
        }

        OnApplyEssenceChange(components);
    }

    public void UnapplyEssenceChange(Components components)
    {
        foreach (Renderer renderer in components.renderers)
        {
            // Removes every material from the renderer.
            renderer.materials = new Material[0];
        }

        foreach (Ground ground in components.grounds)
        {
            ground.SetGroundOptions(PlayerInfo.settings.defaultGround);
        }

        OnUnapplyEssenceChange(components);
    }

    protected virtual void OnApplyEssenceChange(Components components) { }
    protected virtual void OnUnapplyEssenceChange(Components components) { }
}
