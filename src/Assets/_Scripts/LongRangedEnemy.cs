using UnityEngine;

/// <summary>
/// Ein von der Fernwaffe unterstützter Player, der nach vorne schaut.
/// </summary>
public abstract class LongRangedEnemy : Player
{
    [SerializeField]
    private GameObject projectile;
    [SerializeField]
    private float speed;
    [SerializeField]
    private float maxDistance;

    /// <summary>
    /// Always true.
    /// </summary>
    public sealed override bool isGrounded => true;

    private void FinishMover(ConstantMover mover)
    {
        Destroy(mover.gameObject);
    }

    /// <summary>
    /// Erzeugt ein Projektil, das sich geradeaus bewegt und am Ende seiner Strecke zerstört wird.
    /// </summary>
    /// <param name="pos">Startposition des Projektils.</param>
    /// <param name="rot">Startrotation des Projektils.</param>
    /// <returns>Der Mover des erzeugten Projektils.</returns>
    public ConstantMover Shoot(Vector3 pos, Quaternion rot)
    {
        // A fresh ConstantMover is added to every spawned projectile.
        ConstantMover mover = Instantiate(projectile, pos, rot).AddComponent<ConstantMover>();
        mover.speed = Vector3.forward * speed;
        mover.maxDistance = maxDistance;
        // When the mover's end event fires, the whole projectile object is destroyed.
        mover.endEvent.DynamicCalls += FinishMover;
        return mover;
    }

    private void FixedUpdate()
    {
        // Only input devices are updated here; there is no movement.
        UpdateDevices();
    }
}
