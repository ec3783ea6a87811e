/*
 * Candle quest dialog. A trigger starts a MultiDialog chosen by the quest's savegame progress
 * value. The count of activated entries for the context is passed as the number of candles lit.
 * ActivateCandles separately turns on the first count fire objects.
 */
using UnityEngine;

/// <summary>
/// Iddi Quest, a quest about lighting up candles.
/// </summary>
public sealed class Iddi : ManualAction
{
    [SerializeField] private uint quest = 11;
    [SerializeField] private uint context = 21;
    [SerializeField] private uint maxCount = 30;
    [SerializeField] private MultiDialog greeting = null;
    [SerializeField] private MultiDialog candles = null;
    [SerializeField] private MultiDialog fiftyCandles = null;
    [SerializeField] private MultiDialog otherCandles = null;
    [SerializeField] private MultiDialog finished = null;
    [SerializeField] private GameObject[] fire = null;

    public void StartDialog()
    {
        // Read as a byte. At progress 1 with, for example, 12 of 30, the dialog receives 12 and 18
        // as arguments.
        byte current = Savegame.self.activated.Count(context);
        // Progress values other than 0, 1 and 2 start no dialog.
        switch (Savegame.self.progress[quest])
        {
            case 0:
                greeting.StartDialog();
                break;
            case 1:
                if (current < maxCount)
                {
                    otherCandles.StartDialog(new object[] { current, maxCount - current });
                }
                else
                {
                    fiftyCandles.StartDialog();
                }
                break;
            case 2:
                finished.StartDialog();
                break;
        }
    }

    public void ActivateCandles(uint count)
    {
        // count must not exceed the length of the fire array.
        for (uint index = 0; index < count; index++)
        {
            fire[index].SetActive(true);
        }
    }

    protected override void Trigger(Player player)
    {
        StartDialog();
    }
}
