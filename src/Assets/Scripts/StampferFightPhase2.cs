/*
 * Runs the Stampfer boss's attack loop as a timed state machine. Animator state behaviours and
 * health code write phase through the static self; Update notices the change, RefreshPhase sets
 * that phase's timer, and each time the timer runs out Update performs the phase's next step: a
 * punch, a projectile or the end of a lava charge. Melee and Range each end by setting Wait,
 * leaving the animators to choose the next phase. Finishing Melee turns on phase2, which doubles
 * the shots per volley.
 */
using UnityEngine;
using UltEvents;

public sealed class StampferFight : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used by the other scripts to reach the fight; the last instance to wake
    /// replaces any earlier one.
    /// </summary>
    public static StampferFight self;
    public Phase phase;
    /// <summary>
    /// Area the next punch or primary projectile aims at, read each time an attack fires.
    /// </summary>
    public AttackArea activeArea;

    [SerializeField] private int projectileCount;
    [SerializeField] private int punchCount;

    [SerializeField] private Animator stampferAnimator;
    [SerializeField] private Animator faustAnimator;
    [SerializeField] private Animator stoneAnimator;
    [SerializeField] private Animator stoneAnimator2;
    [SerializeField] private GameObject stoneSpawn;
    [SerializeField] private GameObject lavaStoneSpawn;
    [SerializeField] private GameObject secondStone;
    [SerializeField] private GameObject eyeFire1;
    [SerializeField] private GameObject eyeFire2;

    [SerializeField] private Animator[] plattforms;
    [SerializeField] private Animator lavafallAnim;

    [SerializeField] private UltEvent onCharge;
    [SerializeField] private UltEvent onFinishCharge;

    private float timer;
    private bool phase2;
    /// <summary>
    /// Counts punches in Melee and shots in Range; RefreshPhase resets it only for Melee, so Range
    /// counts on from its current value, which the endings of both phases set back to 0.
    /// </summary>
    private int attacks;

    /// <summary>
    /// Starts as Hurt so that, unless phase is also Hurt, the first Update sees a change and runs
    /// RefreshPhase.
    /// </summary>
    private Phase lastPhase = Phase.Hurt;

    private void Awake()
    {
        self = this;
    }

    /// <summary>
    /// Applies the entry effects of the newly set phase and records it in lastPhase so they run
    /// once per change; Wait and Hurt have no entry effects.
    /// </summary>
    private void RefreshPhase()
    {
        switch (phase)
        {
            case Phase.Charge:
                timer = 20f;
                stampferAnimator.SetTrigger("charge");
                lavafallAnim.SetTrigger("drink");
                // The lavafall's MeshCollider is on only during the 20-second charge; the end of
                // Charge in Update turns it off again.
                lavafallAnim.gameObject.GetComponent<MeshCollider>().enabled = true;
                foreach (var plattform in plattforms)
                {
                    // Rebind plus Update(0) puts each platform's Animator back to its default pose
                    // before it runs again.
                    plattform.Rebind();
                    plattform.Update(0f);
                    plattform.enabled = enabled;
                }
                onCharge.Invoke();
                break;

            case Phase.Melee:
                timer = 2f;
                attacks = 0;
                break;

            case Phase.Range:
                timer = 0f;
                break;
        }

        lastPhase = phase;
    }

    private void Update()
    {
        if (phase != lastPhase)
        {
            RefreshPhase();
        }

        // The timer runs down in every phase, so a phase entered with a timer at or below zero
        // acts on the same frame.
        timer -= Time.deltaTime;

        if (timer > 0f)
        {
            return;
        }

        switch (phase)
        {
            case Phase.Wait:
                break;

            // Ends the charge after its 20 seconds. Needs at least three platforms: the first
            // animates back, and the second and third are frozen where they are.
            case Phase.Charge:
                plattforms[0].SetTrigger("back");
                plattforms[1].Update(0f);
                plattforms[1].enabled = false;
                plattforms[2].Update(0f);
                plattforms[2].enabled = false;
                eyeFire1.SetActive(true);
                eyeFire2.SetActive(true);
                stampferAnimator.SetTrigger("endCharge");
                lavafallAnim.gameObject.GetComponent<MeshCollider>().enabled = false;
                lavafallAnim.SetTrigger("ground");
                onFinishCharge.Invoke();
                phase = Phase.Wait;
                break;

            case Phase.Melee:
                // The Right area fires the links trigger, and the Left area fires rechts.
                switch (activeArea)
                {
                    case AttackArea.Right:
                        stampferAnimator.SetTrigger("links");
                        break;

                    case AttackArea.Left:
                        stampferAnimator.SetTrigger("rechts");
                        break;

                    case AttackArea.Center:
                        stampferAnimator.SetTrigger("mid");
                        break;
                }

                timer = 2f;

                // With punchCount 3, for example, punches land 2, 4 and 6 seconds after Melee
                // starts, and the third one sets phase2 and ends Melee.
                if (++attacks >= punchCount)
                {
                    attacks = 0;
                    stampferAnimator.SetTrigger("shout2");
                    phase2 = true;
                    phase = Phase.Wait;
                }
                break;

            case Phase.Range:
                // Before phase2 a volley is projectileCount single shots 2.2 seconds apart, the
                // first on the frame Range begins; once attacks reaches projectileCount, the next
                // expiry falls through to the ending below.
                if (!phase2)
                {
                    if (attacks < projectileCount)
                    {
                        timer = 2.2f;
                        dir = activeArea;
                        Debug.Log(dir);

                        stoneAnimator.SetInteger("direction", (int)dir);

                        ShootProjectile(dir);
                        stoneSpawn.SetActive(true);
                        attacks++;
                        break;
                    }
                }

                else
                {
                    // After phase2 a volley has projectileCount pairs: an even count fires the
                    // primary shot and picks a different second area, then the odd count fires
                    // that second shot 0.5 seconds later. With projectileCount 2 that covers
                    // attacks 0 through 3, and the ending runs at attacks 4.
                    if (attacks < projectileCount * 2)
                    {
                        if (attacks % 2 == 0)
                        {
                            timer = 0.5f;

                            dir = activeArea;
                            secondDir = SecondDirection();

                            stoneAnimator.SetInteger("direction", (int)dir);

                            ShootProjectile(dir);
                            stoneSpawn.SetActive(true);
                        }

                        else
                        {
                            timer = 2.2f;
                            stoneAnimator2.SetInteger("direction", (int)secondDir);

                            ShootProjectile(secondDir);
                            secondStone.SetActive(true);
                        }

                        attacks++;
                        break;
                    }
                }

                // Reached once the volley is used up in either mode: shows the lava stone, pauses
                // the Stampfer and resets the counter before waiting.
                lavaStoneSpawn.SetActive(true);
                stampferAnimator.SetTrigger("pause");
                attacks = 0;
                timer = 0f;
                phase = Phase.Wait;
                break;
        }
    }

    /// <summary>
    /// Values are cast to int for the direction parameter: Center 0, Left 1, Right 2.
    /// </summary>
    [System.Serializable]
    public enum AttackArea { Center, Left, Right }

    public enum Phase { Wait, Melee, Range, Charge, Hurt }

    /// <summary>
    /// Areas of the last primary and second shots; SecondDirection reads dir.
    /// </summary>
    public AttackArea dir;
    public AttackArea secondDir;

    /// <summary>
    /// Left fires rKugel, Right fires lKugel and Center fires mKugel on the Stampfer Animator.
    /// </summary>
    private void ShootProjectile(AttackArea dir)
    {
        switch (dir)
        {
            case AttackArea.Left:
                stampferAnimator.SetTrigger("rKugel");
                break;

            case AttackArea.Right:
                stampferAnimator.SetTrigger("lKugel");
                break;

            case AttackArea.Center:
                stampferAnimator.SetTrigger("mKugel");
                break;
        }
    }

    /// <summary>
    /// Picks one of the two areas other than dir with equal chance, since Random.Range(0, 2) on
    /// ints returns 0 or 1; any value outside the three areas yields Center.
    /// </summary>
    private AttackArea SecondDirection()
    {
        int random = Random.Range(0, 2);

        switch (dir)
        {
            case AttackArea.Center:
                {
                    if (random == 0)
                    {
                        return AttackArea.Left;
                    }

                    else
                    {
                        return AttackArea.Right;
                    }
                }

            case AttackArea.Left:
                {
                    if (random == 0)
                    {
                        return AttackArea.Center;
                    }

                    else
                    {
                        return AttackArea.Right;
                    }
                }

                case AttackArea.Right:
                {
                    if(random == 0)
                    {
                        return AttackArea.Left;
                    }

                    else
                    {
                        return AttackArea.Center;
                    }
                }
        }

        return AttackArea.Center;
    }
}
