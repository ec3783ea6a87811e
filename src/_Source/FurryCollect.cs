/*
 * Fires this object's ContextEvent when a player's collider enters its trigger, then deactivates
 * the object so no further triggers arrive.
 */
using UnityEngine;

public sealed class FurryCollect : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (!PlayerInfo.IsPlayer(other.GetComponentInParent<Entity>() as Player))
            return;
        gameObject.GetComponent<ContextEvent>().Activate();
        gameObject.SetActive(false);
    }
}
