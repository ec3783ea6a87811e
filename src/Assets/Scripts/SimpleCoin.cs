/*
 * When the player touches it, raises the coin count, fires the collect event and deactivates
 * itself, so it cannot be collected again until it is reactivated.
 */
using UltEvents;
using UnityEngine;

public sealed class SimpleCoin : MonoBehaviour
{
    [SerializeField]
    private UltEvent onCollect = null;

    void OnTriggerEnter(Collider col)
    {
        if(!PlayerInfo.IsPlayer(col.GetComponentInParent<Entity>() as Player))
        {
            return;
        }

        Inventory.IncreaseCoins();
        onCollect.Invoke();
        
        gameObject.SetActive(false);
    }
}
