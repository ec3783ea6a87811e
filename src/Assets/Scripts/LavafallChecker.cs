/*
 * Watches this object's EssenceObject each frame and, the first time its essence equals
 * wasserKind, ends the Stampfer fight: it forces the Hurt phase, drains the remaining lives
 * through StampferHealth, starts the lava animation, swaps the listed materials and calls Die.
 */
using UnityEngine;

// ####################################################################
// #################### Region: StampferLava ##########################
// ####################################################################

#region Region: StampferLava
public sealed class LavafallChecker : MonoBehaviour
{
    [SerializeField] private Essence wasserKind;
    [SerializeField] private Animator stampferAnim;
    [SerializeField] private StampferPhases stampferPhase;

    [SerializeField] private MaterialLavaMapping[] lavaMappings;
    [SerializeField] private StampferHealth health;

    private bool hit;

    private void Update()
    {
        var currentEssence = gameObject.GetComponent<EssenceObject>().currentEssence;
        if (currentEssence != wasserKind)
        {
            return;
        }
        if (hit)
        {
            return;
        }

        StampferFight.self.phase = StampferFight.Phase.Hurt;
        stampferAnim.SetInteger("hitCount", -5);

        var lifes = health.GetLifes();
        // StampferOnHit deducts a life only while the fight phase is Hurt; if one call moves the
        // phase to Wait, later calls take the shield path, and the Die call below ends the fight
        // either way.
        for(int i = 0; i<lifes; i++)
        {
            health.StampferOnHit();
        }
        stampferAnim.SetTrigger("lava");

        foreach (var map in lavaMappings)
        {
            map.renderer.sharedMaterial = map.material;
        }
        hit = true;
        health.Die();
    }

    [System.Serializable]
    private struct MaterialLavaMapping
    {
        public MeshRenderer renderer;
        public Material material;
    }
}
#endregion
