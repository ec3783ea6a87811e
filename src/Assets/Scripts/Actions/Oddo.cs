/*
 * Runs one quest giver's dialog chain. Triggering the action calls StartDialog, which chooses a
 * dialog from the saved Oddo quest progress and advances that progress from 0 to 1 and from 2 to
 * 3. NextDialog and ChoiceDialog each choose between two dialogs, NextDialog from counts in the
 * save and ChoiceDialog from the flag that SetChoice stores. Teleport moves the main player under
 * a fade.
 */
using UnityEngine;

public sealed class Oddo : ManualAction
{
    [SerializeField] private MultiDialog greeting;
    [SerializeField] private MultiDialog areas;
    [SerializeField] private MultiDialog enoughEtoi;
    [SerializeField] private MultiDialog notEnoughEtoi;
    [SerializeField] private MultiDialog choiceYes;
    [SerializeField] private MultiDialog choiceNo;
    [SerializeField] private MultiDialog finishedFirst;
    [SerializeField] private MultiDialog finished;
    /// <summary>
    /// Starts false, so ChoiceDialog plays choiceNo until SetChoice(true) has run.
    /// </summary>
    bool choice = false;
    public void StartDialog()
    {
        // Number of activated areas of the Hidden type.
        byte areanum = Savegame.self.activated.Count(HideableArea.Type.Hidden);
        switch (Savegame.self.progress[(int)QuestCase.Oddo])
        {
            case 0:
                greeting.StartDialog();
                QuestUtilities.SetProgress(QuestCase.Oddo, 1);
                break;
            case 1:
                // Passes the number of hidden areas still missing out of six: with 2 activated,
                // the dialog gets 4. Progress stays at 1, so this dialog repeats until the
                // progress changes.
                areas.StartDialog(new object[] { 6 - areanum }, 0);
                break;

            case 2:
                finishedFirst.StartDialog();
                QuestUtilities.SetProgress(QuestCase.Oddo, 3);
                break;
                
            case 3:
                finished.StartDialog();
                break;
            default:
                finished.StartDialog();
                break;
        }
    }

    public void NextDialog()
    {
        // Collectables left after taking five for each hidden area. With 12 collectables and 1
        // hidden area, 12 - 5 = 7, which is enough. With 8 and 1, 3 falls short.
        if (Savegame.self.activated.Count(HideableArea.Type.Collectable) - Savegame.self.activated.Count(HideableArea.Type.Hidden)*5 < 5) {
            notEnoughEtoi.StartDialog();
        }
        else
        {
            enoughEtoi.StartDialog();
        }
    }
    public void ChoiceDialog()
    {
        if (choice == true)
        {
            choiceYes.StartDialog();
        }
        else
        {
            choiceNo.StartDialog();
        }
    }

    public void SetChoice(bool choice)
    {
        this.choice = choice;
    }
    private void SetPosition(Transform transform)
    {
        var plr = PlayerInfo.GetMainPlayer();
        plr.transform.rotation = transform.rotation;
        plr.transform.position = transform.position;
    }
    public void Teleport(Transform transform)
    {
        var plr = PlayerInfo.GetMainPlayer();
        // SetPosition runs as the callback handed to Fade instead of right away.
        PlayerInfo.Fade(() => SetPosition(transform));
    }

    protected override void Trigger(Player player)
    {
        StartDialog();
    }
}
