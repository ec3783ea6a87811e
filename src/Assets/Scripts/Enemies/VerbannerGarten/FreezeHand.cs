using UnityEngine;
using UltEvents;

/// <summary>
/// Freezes the hand while the essence matches compareEssence, then fades the spawned fog and
/// destroys it.
/// </summary>
[RequireComponent(typeof(EssenceObject))]
public sealed class FreezeHand : MonoBehaviour
{
    // the bool parameter controlling the damaged animation of the hands
    [SerializeField]
    private string parameter;

    // the type of damaging to which the hands will react
    [SerializeField]
    private string damageCycle;

    [SerializeField]
    private string deactivateCoreParameter;

    [SerializeField]
    private Essence compareEssence;

    [SerializeField]
    private UltEvent startFreezeEvent;

    [SerializeField]
    private UltEvent stopFreezeEvent;

    #region Freeze Arm

    // container for the fog effect
    [SerializeField]
    private GameObject iceFog;

    // where will the fog spawn
    [SerializeField]
    private Transform spawnPointFog;

    // how long the fog will last
    [SerializeField]
    private float fogLifeTime;

    // will keep track of the fog and destroy it
    private GameObject currentIceFog;

    // the indicator of when the fog is removed
    private float changingERate;

    // the code will save a) the particle emission rate, in order to fade out the fog by reducing it in steps of a fifth
    // b) the fog duration, in order to destroy the fog game object
    private float savedERate, savedLTime;

    // the variable that checks wether the hand is frozen or not
    private bool frozen = false;

    #endregion

    private Animator animator;

    private EssenceObject essenceObject;

    private void Awake()
    {
        animator = GetComponentInParent<Animator>();
        essenceObject = GetComponent<EssenceObject>();

        var iceFogEffect = iceFog.GetComponentInChildren<ParticleSystem>();
        var iceFogEffectRateOverTime = iceFogEffect.emission;

        // The particle emission rate will be saved when loaded in
        savedERate = iceFogEffectRateOverTime.rateOverTime.constant;
        changingERate = savedERate;

        savedLTime = fogLifeTime;
    }

    private void Freeze()
    {
        startFreezeEvent.Invoke();

        animator.SetBool(parameter, true);

        // Each freeze restarts from the full emission rate and lifetime, because a previous fade
        // drove them to 0.
        changingERate = savedERate;
        fogLifeTime = savedLTime;
        frozen = true;

        currentIceFog = Instantiate(iceFog, spawnPointFog.position, Quaternion.identity);

        var iceFogEffect = currentIceFog.GetComponentInChildren<ParticleSystem>();
        var iceFogEffectRateOverTime = iceFogEffect.emission;
        iceFogEffectRateOverTime.rateOverTime = changingERate;
    }

    private void FadeOutFog()
    {
        var iceFogEffect = currentIceFog.GetComponentInChildren<ParticleSystem>();
        var iceFogEffectRateOverTime = iceFogEffect.emission;
        iceFogEffectRateOverTime.rateOverTime = changingERate;
        // The current rate is applied before the decrement. For example, with savedERate 50 the
        // calls apply 50, 40, 30, 20 and 10, leaving 0 after five physics steps.
        changingERate -= savedERate / 5f; // Idleing the Hands with an active FogStream creates way too much particles
    }

    // We use this behaviour to control the animation cycle and animation speed, as well as the fog duration and procedural fading-out effect
    private void FixedUpdate()
    {
        // The frozen flag makes Freeze run once per cycle, and no freeze starts while the
        // damageCycle bool is set.
        if (essenceObject.currentEssence == compareEssence && !animator.GetBool(damageCycle) && !frozen)
        {
            Freeze();
        }

        // The fade begins only once the animator runs at full speed again, which means after the
        // unfreeze.
        if (animator.GetBool(parameter) && animator.speed >= 1f && changingERate > 0)
        {
            FadeOutFog();
        }

        // Once the rate reaches 0, no new particles are allowed and fogLifeTime counts down by the
        // fixed step.
        if (changingERate <= 0 && fogLifeTime > 0)
        {
            var iceFogEffect = currentIceFog.GetComponentInChildren<ParticleSystem>();
            var iceFogEffectCamera = iceFogEffect.main;
            iceFogEffectCamera.maxParticles = 0;
            fogLifeTime -= Time.deltaTime;
        }

        // The fog instance is destroyed only after the countdown, so existing particles can finish
        // first.
        if (frozen && fogLifeTime <= 0f)
        {
            Destroy(currentIceFog);
            frozen = false;

            stopFreezeEvent.Invoke();
        }

        if (animator.GetBool(resetDefault))
        {
            essenceObject.ResetToDefault();
        }
    }

	[SerializeField]
	private string resetDefault = "resetDefault";
}
