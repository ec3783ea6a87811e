/*
 * A damageable entity whose damage only sets the explosion animator's "explosion" flag. It does so
 * only when the first four box renderers all use a material named boxMaterialName, so boxes needs
 * at least four entries.
 */
using UnityEngine;

public sealed class DestroyRock : Entity
{
    [SerializeField] private Animator explosion;
    [SerializeField] private Renderer[] boxes;
    [SerializeField] private string boxMaterialName;
    [SerializeField] private byte index;

    public override void Damage(Entity attacker, Attacker.Data data)
    {
        if (boxes[0].material.name == boxMaterialName && boxes[1].material.name == boxMaterialName &&
            boxes[2].material.name == boxMaterialName && boxes[3].material.name == boxMaterialName)
        {
            explosion.SetBool("explosion", true);
        }
    }
}
