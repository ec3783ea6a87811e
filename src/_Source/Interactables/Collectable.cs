/*
 * Raises the enter event whenever a collider belonging to a Player entity enters this trigger.
 */
using UnityEngine;
using UltEvents;

public sealed class Collectable : MonoBehaviour
{
    [SerializeField] private UltEvent enter = null;

    void OnTriggerEnter(Collider col)
    {
        if (!(col.GetComponentInParent<Entity>() is Player))
        {
            return;
        }

        enter.Invoke();
    }
}
