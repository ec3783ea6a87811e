/*
 * A platform in the Viking circle that is finished the first time a collider belonging to a
 * VikingBall enters its trigger. It makes the player leave the stand if inside, then shows the
 * particle effect and stone wheel. It then fires its events and asks the parent circle to check
 * the whole puzzle. Finished platforms ignore any later entries.
 */
using UnityEngine;
using UltEvents;

public sealed class VikingPlattform : MonoBehaviour
{
    public bool finished = false;
    private VikingCircle theCircle;
    [SerializeField]
    private GameObject particleEffect;
    [SerializeField]
    private GameObject stoneWheel;
    [SerializeField]
    private UltEvent onSolve;

    private void Start()
    {
        theCircle = gameObject.GetComponentInParent<VikingCircle>();
        if (finished)
        {
            particleEffect.SetActive(true);
        }
        else
        {
            stoneWheel.SetActive(false);
        }

        // Random.Range with float bounds gives a delay anywhere from 0 to 3 seconds, so platforms
        // fire their wheel events at different times.
        stoneWheel.GetComponent<DelayedEvent>().InvokeDelayed(Random.Range(0, 3f));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (finished)
            return;

        // Searching parents lets any child collider of the ball count.
        VikingBall playerStand = other.gameObject.GetComponentInParent<VikingBall>();
        if (!playerStand)
        {
            return;
        }

        StandEnterable playerStandEnterable = playerStand.GetComponent<StandEnterable>();
        if (playerStandEnterable.entered)
        {
            playerStandEnterable.Leave();
        }

        particleEffect.SetActive(true);
        playerStand.ReachPlatform();
        finished = true;

        stoneWheel.SetActive(true);
        stoneWheel.GetComponent<DelayedEvent>().InvokeDelayed(0);
        onSolve.Invoke();
        theCircle.CheckPuzzle();
    }

    public void SolvedAtStart()
    {
        finished = true;
        particleEffect.SetActive(true);
        stoneWheel.SetActive(true);
        stoneWheel.GetComponent<DelayedEvent>().InvokeDelayed(Random.Range(0, 3f));
    }
}
