/*
 * Invokes onEnter while another EssenceObject stays in this trigger, provided this object's
 * essence is one of own and the other's is one of other. The own check is cached on each apply
 * event. With onceOnly, the event fires once until Revert clears played.
 */
using UnityEngine;
using UltEvents;

[RequireComponent(typeof(EssenceObject))]
public sealed class EssenceTriggerEvent : MonoBehaviour
{
    [SerializeField] private Essence[] own = null;
    [SerializeField] private Essence[] other = null;
    [SerializeField] private bool onceOnly = false;

    [SerializeField] private UltEvent onEnter = null;

    private bool mainEssenceActive;
    private bool played;

    private EssenceObject essenceObject;

    private void Awake()
    {
        essenceObject = GetComponent<EssenceObject>();
        // Runs once before subscribing so the cached state matches the starting essence.
        OnEssenceChanged();
        essenceObject.applyEvent += OnEssenceChanged;
    }

    private void OnEssenceChanged()
    {
        mainEssenceActive = System.Array.Exists(own, (e) => e == essenceObject.currentEssence);
    }

    private void CheckEssences(EssenceObject otherEssenceObject)
    {
        if (!mainEssenceActive)
            return;

        if (!System.Array.Exists(other, (e) => e == otherEssenceObject.currentEssence))
            return;

        if (onceOnly)
        {
            played = true;
        }

        // Without onceOnly, this fires on every physics step while the other object stays inside.
        onEnter.Invoke();
    }

    public void OnTriggerStay(Collider col)
    {
        if (played)
            return;

        var body = col.GetComponentInParent<Rigidbody>();
        // Looks on the rigidbody's object first, so colliders on child objects resolve to the
        // body's EssenceObject.
        var obj = (body ? body.gameObject : col.gameObject).GetComponent<EssenceObject>();
        if (!obj)
            return;
        CheckEssences(obj);
    }

    public void Revert()
    {
        played = false;
    }
}
