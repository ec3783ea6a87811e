/*
 * Builds raft engine power from 0 to 1 while the player's enabled Attacker stays in the trigger,
 * then fires onPoweredUp once. Each accepted hit resets a per-frame rate that decays and then
 * drains power. Wave sprites and animator blends follow the power level. Reaching full power
 * freezes the engine and winds the wheel animation down.
 */
using UnityEngine;
using UnityEngine.Events;
using UltEvents;
using System.Collections;

public sealed class RaftEngine : MonoBehaviour
{
    private float lastPowerUp = float.NegativeInfinity;

    [SerializeField]
    private float powerDecreaseRate = 0.01f;

    [SerializeField]
    private float powerDelay = 1f;

    [SerializeField]
    private Animator holderAnimator;

    [SerializeField]
    private Animator wheelAnimator;

    [SerializeField]
    private GameObject[] waveSprites;

    [SerializeField]
    private UltEvent onPoweredUp;

    private float powerLevel = 0f;
    private float updateValue = 0f;

    private void Update()
    {   
        // At full power Update skips all work, so onPoweredUp and StopEngine each start only once.
        if (powerLevel == 1f) 
        {
            return;
        }

        // The rate falls by powerDecreaseRate per frame, not per second, down to -1. At 60 fps
        // with 0.01, one hit raises power by about 0.83 over 100 frames, after which the rate
        // turns negative and power drains.
        updateValue = Mathf.Max(updateValue - powerDecreaseRate, -1f);
        powerLevel += updateValue * Time.deltaTime;
        ScaleWaveSprites();
        UpdateAnimations();

        if (powerLevel >= 1f)
        {
            onPoweredUp.Invoke();
            powerLevel = 1f;
        } else if (powerLevel < 0f)
        {
            // Clamping at 0 keeps the idle negative rate from pushing power below empty.
            powerLevel = 0f;
        }

    }

    private void OnTriggerStay(Collider other)
    {
        Attacker attacker = other.GetComponentInChildren<Attacker>();

        if (other.GetComponentInParent<Entity>() is not Player)
        {
            return;
        }

        if (attacker && attacker.enabled && powerLevel < 1f)
        {
            PowerUpEngine();
        }
    }

    private void ScaleWaveSprites()
    {
        foreach (GameObject waveSprite in waveSprites)
        {
            waveSprite.transform.localScale = Vector3.one * powerLevel;
        }
    }

    private void UpdateAnimations()
    {
        if (powerLevel >= 1f)
        {
            // Runs only on the frame power reaches 1.
            StartCoroutine(StopEngine());
        } else
        {
            wheelAnimator.SetFloat("Blend", powerLevel);
        }
        holderAnimator.SetFloat("Blend", powerLevel);
    }

    private IEnumerator StopEngine()
    {
        yield return new WaitForSeconds(1f);

        float blend = wheelAnimator.GetFloat("Blend");
        while (blend > 0f)
        {
            // From a blend of 1, this takes 500 frames to reach 0.
            blend = Mathf.Max(0f, blend - 0.002f);
            wheelAnimator.SetFloat("Blend", blend);
            yield return null;
        }
    }

    private void PowerUpEngine()
    {
        // The triggers fire on every qualifying stay, even inside powerDelay. Only the power boost
        // is rate-limited.
        holderAnimator.SetTrigger("ActivateEngine");
        wheelAnimator.SetTrigger("ActivateEngine");

        // lastPowerUp starts at negative infinity, so the first call always boosts. With
        // powerDelay 1, later boosts come at most once per second.
        if (lastPowerUp + powerDelay > Time.time)
        {
            return;
        }

        updateValue = 1f;
        lastPowerUp = Time.time;
    }

}
