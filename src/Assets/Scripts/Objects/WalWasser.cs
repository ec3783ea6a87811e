/*
 * Splash plays a one-shot water effect. The water scales up while the shell rises for 61 frames,
 * holds for two seconds, and then runs the same steps in reverse. Calls made while a splash is
 * running are ignored.
 */
using System.Collections;
using UnityEngine;

public sealed class WalWasser : MonoBehaviour
{
    [SerializeField] private Transform water;
    [SerializeField] private Transform shell;

    Coroutine splashing = null;

    public void Splash()
    {
        if (splashing == null)
            splashing = StartCoroutine(Splashing());
    }

    private IEnumerator Splashing () 
    {
        for(int i = 0; i <= 60; i += 1) 
        {
            yield return null;
            // i / 0.6 runs from 0 to 100, so the largest scale is 100 on each axis.
            float s = i / 0.6f;
            water.localScale = new Vector3(s, s, s);
            // 61 steps of 0.25 lift the shell 15.25 units. The reverse loop lowers it by the same
            // amount, so it ends where it started.
            shell.Translate(0, 0.25f, 0);

        }
        yield return new WaitForSeconds(2);

        for(int i = 60; i >= 0; i -= 1) 
        {
            float s = i / 0.6f;
            water.localScale = new Vector3(s, s, s);
            shell.Translate(0, -0.25f, 0);

            yield return null;
        }


        // Clearing the handle lets the next Splash call start again.
        splashing = null;
    }
}
