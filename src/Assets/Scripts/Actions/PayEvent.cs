/*
 * Charges a fixed coin price. With too few coins it fires the missing-money event and notifies
 * PlayerInfo without taking anything. Otherwise it deducts the coins, then fires the pay event and
 * notifies PlayerInfo.
 */
using UltEvents;
using UnityEngine;

public sealed class PayEvent : MonoBehaviour
{
    [SerializeField] private UltEvent onPay;
    [SerializeField] private UltEvent onMissingMoney;
    public uint requiredCoins = 10;

    public void TryPay()
    {
        if (Inventory.coinCount < requiredCoins)
        {
            onMissingMoney.Invoke();
            PlayerInfo.OnMissingMoney();
            return;
        }
        Inventory.DecreaseCoins(requiredCoins);
        onPay.Invoke();
        PlayerInfo.OnPay();
    }
}
