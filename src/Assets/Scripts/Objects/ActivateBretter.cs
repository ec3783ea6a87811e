/*
 * Runs a board-and-ball puzzle. If the boards are already out, Activate retracts them, drops the
 * placed balls and resets them, then extends the boards again and re-arms the ActivateButton on
 * this object. CheckCorrectness shows the win object once the three boards read 2, 3 and 1 in
 * order, then latches and ignores later calls.
 */
using UnityEngine;
using System.Collections;

public sealed class ActivateBretter : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every ActivateBretter in the scene. It stays false while the
    /// boards are moving.
    /// </summary>
    public static bool isActive;

    [SerializeField] private BretterContext[] bretter;
    [SerializeField] private GameObject win;
    bool correct;

    public void CheckCorrectness()
    {
        if (correct)
            return;
        
        // Needs at least three boards. Only the first three are checked.
        if(bretter[0].kugel.current == 2 && bretter[1].kugel.current == 3 && bretter[2].kugel.current == 1)
        {
            correct = true;
            win.SetActive(true);
        }
    }

    IEnumerator Activation()
    {
        // Stays false when the boards were not out, so the first activation skips the reset.
        bool reset = false;

        if (isActive)
        {
            isActive = false;

            // retract boards
            foreach (BretterContext context in bretter)
                context.animator.Play("HideBretter");

            yield return new WaitForSeconds(1);

            // let fall balls
            foreach (BretterContext context in bretter)
            {
                // Balls with values 1 to 3 play their fall animation and are set to 4. Any nonzero
                // value marks the boards for a reset.
                if(context.kugel.current != 0 && context.kugel.current <= 3)
                {
                    context.kugelAnimator.Play("FallEnd");
                    context.kugel.current = 4;
                }

                if (context.kugel.current != 0)
                    reset = true;
            }

            yield return new WaitForSeconds(2);
        }

        // reset
        if(reset)
        {
            foreach (BretterContext context in bretter)
            {
                if (context.kugel.current != 0)
                    context.kugel.Reset();
            }
        }

        // run boards
        foreach (BretterContext context in bretter)
        {
            context.animator.Play("MoveBretter");
            context.kugel.ReactivateBretter();
        }
        
        // The two-second wait lets the boards finish moving out before the puzzle is marked active
        // and the button is reset.
        yield return new WaitForSeconds(2);

        isActive = true;
        GetComponent<ActivateButton>().Reset();
    }

    public void Activate()
    {
        StartCoroutine(Activation());
    }
}
