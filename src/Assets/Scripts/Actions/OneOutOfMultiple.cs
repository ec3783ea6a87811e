/*
 * Records a one-time pick among several options and then judges guesses against it. Choice fires
 * the event for the first index it is given and locks that pick. isRightChoice fires that index's
 * rightChoice event once on a match, or fires rightChoice[3] on every miss until a match happens.
 */
using UnityEngine;
using UltEvents;
public sealed class OneOutOfMultiple : MonoBehaviour
{
    private bool alreadyChosen = false; //Steuert, ob die Entscheidung schonmal getroffen wurde
    private bool[] choices;
    [SerializeField] private UltEvent[] rightChoice;
    [SerializeField] private UltEvent[] choiceEvents;
    /// <summary>
    /// Stays 0 until Choice runs, so an index of 0 counts as a match before any pick.
    /// </summary>
    private int choice;
    private bool alreadyRight = false;

    public void Choice(int choiceInt) {
        if (!alreadyChosen)
        {
            choiceEvents[choiceInt].Invoke();
            alreadyChosen = true;
            choice = choiceInt;
        }
    }
    public void isRightChoice(int choiceInt) {
        if (choiceInt == choice && !alreadyRight)
        {
            rightChoice[choiceInt].Invoke();
            alreadyRight = true;
        }
        else if (!alreadyRight && choiceInt != choice)
        {
            rightChoice[3].Invoke();
        }
    }
}
