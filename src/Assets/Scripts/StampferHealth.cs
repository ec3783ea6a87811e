/*
 * Tracks the Stampfer's lives and turns hits into effects. A hit counts only in the Hurt phase;
 * otherwise the shield reacts. Each counted hit shrinks the health bar, hitCount reaching maxLifes
 * / 3 ends the Hurt window, dropping to a third of the lives starts phase 3, and zero lives calls
 * Die.
 */
using UnityEngine;
using UltEvents;

public sealed class StampferHealth : MonoBehaviour
{
    [SerializeField] private byte maxLifes = 9;
    private byte lifes;

    [SerializeField] private int hitCount;

    [SerializeField] private Animator plateBack;
    [SerializeField] private Animator stampferAnim;
    [SerializeField] private StampferPhases stampferPhase;

    [SerializeField] private GameObject lavafall;
    [SerializeField] private UltEvent onHit;
    [SerializeField] private UltEvent onShield;
    [SerializeField] private UltEvent onDefeat;

    [SerializeField] private RectTransform healthBar;
    [SerializeField] private GameObject fallkristall;

    [SerializeField] private Animator shield;
    [SerializeField] private AudioSource shieldSound;

    /// <summary>
    /// Static, so all instances share it; nothing in this class sets it back to false.
    /// </summary>
    public static bool stampferDead;

    private void Start()
    {
        lifes = maxLifes;
    }

    public void Die()
    {
        stampferPhase.magmaPhase = false;
        stampferAnim.SetTrigger("die");
        stampferDead = true;

        StampferFight.self.phase = StampferFight.Phase.Wait;

        var lavafallAnim = lavafall.GetComponent<Animator>();
        lavafallAnim.SetTrigger("abfluss");
        hitCount = -5;

        onDefeat.Invoke();
        lifes = 0;
    }

    private void RefreshHealthBar()
    {
        // The float cast avoids integer division: 6 of 9 lives gives an x scale of about 0.667
        // rather than 0.
        healthBar.localScale = new Vector3((float)lifes / maxLifes, 1f, 1f);
    }

    public void StampferOnHit()
    {
        if (stampferDead)
        {
            return;
        }
        if (StampferFight.self.phase != StampferFight.Phase.Hurt)
        {
            shieldSound.Play();
            shield.SetTrigger("Schild");
            // Needs a DelayedEvent on this same object.
            gameObject.GetComponent<DelayedEvent>().InvokeDelayed(3f);
            onShield.Invoke();
            return;
        }

        stampferAnim.SetTrigger("hurt");
        stampferAnim.SetInteger("hitCount", ++hitCount);
        lifes -= 1;

        RefreshHealthBar();

        if (lifes == 0)
        {
            Die();
        }
        else
        {
            onHit.Invoke();
            // With maxLifes 9 this fires once, when the lives drop to 3, since integer division
            // gives 9 / 3 = 3.
            if (lifes == (maxLifes / 3) )
            {
                stampferAnim.SetBool("phase3", true);
                fallkristall.SetActive(false);
                lavafall.SetActive(true);
            }
        }

        // Die sets hitCount to -5, so this block is skipped on the killing hit.
        if (hitCount >= maxLifes / 3)
        {
            StampferFight.self.phase = StampferFight.Phase.Wait;

            plateBack.SetTrigger("back");
            hitCount = 0;
        }
    }
    public int GetLifes()
    {
        return lifes;
    }
}
