/*
 * Acts as a breakable stone piece on a parent Stoneguy. When its body is attacked, it runs the
 * Stoneguy's damage effects and stun, then launches the stone as a free physics body with force
 * and spin, and destroys its own object.
 */
using UnityEngine;

public sealed class Haufenstein : MonoBehaviour
{
    [SerializeField] private GameObject stone;
    private Stoneguy stoneguy;

    private void Awake()
    {
        stoneguy = GetComponentInParent<Stoneguy>();
    }

    public void OnBodyAttacked(Entity attacker, Attacker.Data data)
    {
        stoneguy.DamageEffects();

        if (stoneguy.isStunned == false)
        {
            stoneguy.Stun(1f);
        }

        Vector3 direction = (stoneguy.transform.position - attacker.transform.position).normalized;
        // Rotates -forward about the up axis by currentCount minus 360/currentCount degrees,
        // scaled to length 10. A currentCount of 4 gives -86 degrees.
        Vector3 upForce = Quaternion.AngleAxis((stoneguy.currentCount - 360f / stoneguy.currentCount), transform.up) * -transform.forward * 10f;
        Vector3 torque = Utilities.ComputeDirectionalRotation(direction, stoneguy.rotationalKnockbackAsAttacked * data.directionalRotation, transform.up);

        RemoveStone(upForce, torque);
    }
    public void RemoveStone(Vector3 force, Vector3 torque)
    {
        // Detaching the stone first keeps it alive when Destroy removes this object below, if the
        // stone sits under it.
        stone.transform.SetParent(null);
        stone.SetActive(true);

        var body = stone.GetComponent<DynamicBody>();
        body.isKinematic = false;
        body.useGravity = true;
        body.Accelerate(force);
        body.Boost(torque);
        if (stoneguy.disableAttackedColor == false)
        {
            var destructible = stone.GetComponent<Destructible>();
            destructible.StartCoroutine(PlayerUtilities.AttackedColor(destructible));
        }
        stone.GetComponent<DelayedEvent>().InvokeDelayed(0.1f);
        stone.GetComponent<BlinkAndDisappear>().StartBlinkCoroutine();

        // Destroying this object means each instance can release its stone only once.
        Destroy(gameObject);
    }
}
