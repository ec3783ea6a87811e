/*
 * Makes the Stampfer blink: the eyelid object stays hidden for a random 2 to 5 seconds, then shows
 * for 0.25 seconds, and the cycle repeats.
 */
using UnityEngine;

// ####################################################################
// #################### Region: Blinzeln ######################
// ####################################################################

#region Region: Blinzeln 
public sealed class StampferBlinzeln : MonoBehaviour
{
    [SerializeField] private GameObject augenLieder;

    /// <summary>
    /// Marks whether the current period's timer is set: it turns true in the open period and false
    /// in the closed one, so each period sets its timer once.
    /// </summary>
    private bool once;

    private bool geschlossen;

    /// <summary>
    /// Time left in the current open or closed period.
    /// </summary>
    private float timer;

    void Update()
    {
        if (!geschlossen)
        {
            if (!once)
            {
                timer = Random.Range(2f, 5f);
                once = true;
            }

            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }

            else
            {
                augenLieder.SetActive(true);
                geschlossen = true;
            }
        }

        else
        {
            if (once)
            {
                timer = 0.25f;
                once = false;
            }

            if(timer > 0)
            {
                timer -= Time.deltaTime;
            }

            else
            {
                augenLieder.SetActive(false);
                geschlossen = false;
            }
        }
    }
}
#endregion
