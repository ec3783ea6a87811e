/*
 * Opens a dialog whose values are the coin prices of a set of PayEvent components. These are
 * either assigned or, if none are, found on the same object in Init. Each start invokes the
 * activate event first, then passes one price per PayEvent to the dialog, in array order.
 */
using UltEvents;
using UnityEngine;

public sealed class PayDialogTrigger : ManualAction
{
    [SerializeField]
    private MultiDialog dialog;
    [SerializeField] 
    private PayEvent[] pay;
    [SerializeField]
    private UltEvent activateEvent;

    protected sealed override void Init()
    {
        if(!dialog)
        {
            dialog = GetComponent<MultiDialog>();
        }
        if (pay == null || pay.Length == 0)
        {
            pay = GetComponents<PayEvent>();
        }
    }
    protected sealed override void Trigger(Player player)
    {
        StartDialog();
    }
    public void StartDialog()
    {
        // Passes 0 as the ignore argument.
        StartDialog(0);
    }
    public void StartDialog(byte ignore)
    {
        activateEvent.Invoke();
        var count = pay.Length;
        object[] values = new object[count];

        for (int i = 0; i < count; i++)
        {
            values[i] = pay[i].requiredCoins;
        }
        if (dialog)
        {
            // With no dialog, the activate event has still fired but nothing is shown.
            dialog.StartDialog(values, ignore);
        }
    }
}
