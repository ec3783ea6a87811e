/*
 * Picks the dialog of a collection quest from savegame state. StartDialog branches on the quest's
 * progress byte; for an active quest it compares how many of indices 0 to maxCount-1 are activated
 * under the collect context and under the delivered context. Finish marks every collected but
 * undelivered index as delivered, and opens the closing dialog once all maxCount are delivered.
 */
using UnityEngine;

public sealed class CollectibleQuest : MonoBehaviour
{
    [SerializeField] private MultiDialog multiDialog = null;
    [SerializeField] private uint quest = 20;
    [SerializeField] private uint collectContext = 12;
    [SerializeField] private uint deliveredContext = 25;
    [SerializeField] private byte maxCount = 5;

    private void Awake()
    {
        if (!multiDialog)
        {
            multiDialog = GetComponent<MultiDialog>();
        }
    }

    public void StartDialog()
    {
        byte progress = Savegame.self.progress[quest];
        switch (progress)
        {
            case 0:
                multiDialog.StartDialogIndex(0);
                break;
            case 1:
                byte collectCounter = Savegame.self.activated.Count(collectContext, maxCount);
                byte deliveredCounter = Savegame.self.activated.Count(deliveredContext, maxCount);
                // With 3 collected and 1 delivered, dialog 2 opens with both counts; equal counts
                // open dialog 1 with the collected count.
                if (collectCounter > deliveredCounter)
                {
                    multiDialog.StartDialogIndex(2, new object[] { collectCounter, deliveredCounter });
                }
                else
                {
                    multiDialog.StartDialogIndex(1, new object[] { collectCounter });
                }
                break;
            // Any progress above 1 shows the closing dialog 3.
            default:
                multiDialog.StartDialogIndex(3);
                break;
        }
    }

    public void Finish()
    {
        // If indices 0, 1 and 3 are collected and 0 is delivered, this loop marks 1 and 3 as
        // delivered.
        for (byte i = 0; i < maxCount; i++)
        {
            if (Savegame.self.activated.Contains(collectContext, i)
             && !Savegame.self.activated.Contains(deliveredContext, i))
            {
                Savegame.Activate(deliveredContext, i);
            }
        }
        if (Savegame.self.activated.Count(deliveredContext, maxCount) == maxCount)
        {
            multiDialog.StartDialogIndex(3);
        }
    }
}
