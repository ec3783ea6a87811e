/*
 * Switches ground particles for a rolling object according to the ground type that
 * DynamicWheelRoller reports on each physics step. The set of emitters matching water, mud or soil
 * is turned on by restoring its cached rateOverDistance, and the other sets are zeroed. Every
 * emitter is zeroed while the object is airborne. The script also keeps a wet or dirty state:
 * entering water or mud while clean sets the matching flag and restarts conditionDur, and on soil
 * a coroutine counts conditionDur down and clears the flag at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class RollstrohballenEffekte : MonoBehaviour
{
    [System.Serializable]
    public struct EffectSettings
    {
        public ParticleSystem[] dustEffect;
        public ParticleSystem[] mudEffect;
        public ParticleSystem[] waterEffect;

        public GameObject[] windTrails;
    }

    [SerializeField] private EffectSettings effectSettings;

    [HideInInspector] public float conditionDur = 1;

    DynamicWheelRoller dynamicWheelRoller;

    Essence prevEssence;
    float[] dustRateOverDistance;
    float[] waterRateOverDistance;
    float[] mudRateOverDistance;

    bool ballenSchmutzig;
    bool ballenNass;

    bool schmutzRunning;
    bool wetRunning;

    /// <summary>
    /// This field is static, so every instance shares the start value written by the latest Awake.
    /// </summary>
    static float conditionDurStartValue;

    void Awake()
    {
        // Each cache index matches the emitter at the same index in its effect array.
        dustRateOverDistance = new float[effectSettings.dustEffect.Length + 1];
        waterRateOverDistance = new float[effectSettings.waterEffect.Length + 1];
        mudRateOverDistance = new float[effectSettings.mudEffect.Length + 1];

        SetParticleCache(dustRateOverDistance, effectSettings.dustEffect);
        SetParticleCache(waterRateOverDistance, effectSettings.waterEffect);
        SetParticleCache(mudRateOverDistance, effectSettings.mudEffect);

        conditionDurStartValue = conditionDur;

        dynamicWheelRoller = GetComponent<DynamicWheelRoller>();
    }

    void Start()
    {
        prevEssence = dynamicWheelRoller.essenceObject.currentEssence;
    }

    void FixedUpdate()
    {
        GroundCheck();
    }

    /// <summary>
    /// Stores each emitter's constant rateOverDistance so the rate can be restored after it has
    /// been zeroed.
    /// </summary>
    private void SetParticleCache(float[] rateOverDistanceEmptyCache, ParticleSystem[] par)
    {
        for (int i = 0; i < par.Length; i++) 
        { 
            var emission = par[i].emission;
            rateOverDistanceEmptyCache[i] = emission.rateOverDistance.constant;
        }
    }
    private void GroundCheck()
    {
        if (dynamicWheelRoller.currentGroundOptions.groundType == GroundOptions.GroundType.Water)
        {
            // The flag is set only when the object is neither wet nor dirty. Going from mud into
            // water leaves the object dirty, not wet.
            if (!ballenSchmutzig && !ballenNass)
            {
                ballenNass = true;
                conditionDur = conditionDurStartValue;
            }

            // StopBoost is called on every physics step spent in water while this option is set.
            if (dynamicWheelRoller.boostSettings.boostDeactivateInWater)
            {
                dynamicWheelRoller.StopBoost();
            }

            ParticleDeactivatorSwitch(true, dustRateOverDistance, effectSettings.dustEffect);
            ParticleDeactivatorSwitch(false, waterRateOverDistance, effectSettings.waterEffect);
            ParticleDeactivatorSwitch(true, mudRateOverDistance, effectSettings.mudEffect);
        }
        else if (dynamicWheelRoller.currentGroundOptions.groundType == GroundOptions.GroundType.Mud)
        {
            if (!ballenSchmutzig && !ballenNass)
            {
                ballenSchmutzig = true;
                conditionDur = conditionDurStartValue;
            }

            if (dynamicWheelRoller.boostSettings.boostDeactivateInMud)
            {
                dynamicWheelRoller.StopBoost();
            }

            ParticleDeactivatorSwitch(true, dustRateOverDistance, effectSettings.dustEffect);
            ParticleDeactivatorSwitch(true, waterRateOverDistance, effectSettings.waterEffect);
            ParticleDeactivatorSwitch(false, mudRateOverDistance, effectSettings.mudEffect);
            GameObjectActivated(effectSettings.windTrails, false);
        }
        else if (dynamicWheelRoller.currentGroundOptions.groundType == GroundOptions.GroundType.Soil)
        {
            // On soil, each set flag gets its countdown started, or the duration restarted if the
            // countdown has already hit zero.
            if (ballenSchmutzig || ballenNass)
            {
                if (ballenSchmutzig) BallenConditionDirty(schmutzRunning, ballenSchmutzig);
                if (ballenNass) BallenConditionWet(wetRunning, ballenNass);
            }

            ParticleDeactivatorSwitch(false, dustRateOverDistance, effectSettings.dustEffect);
            ParticleDeactivatorSwitch(true, waterRateOverDistance, effectSettings.waterEffect);
            ParticleDeactivatorSwitch(true, mudRateOverDistance, effectSettings.mudEffect);
            GameObjectActivated(effectSettings.windTrails, true);
        }

        // This runs after the ground branch, so being airborne overrides every emitter to 0 while
        // leaving the wind trails unchanged.
        if (!dynamicWheelRoller.isGrounded)
        {
            ParticleDeactivatorSwitch(true, dustRateOverDistance, effectSettings.dustEffect);
            ParticleDeactivatorSwitch(true, waterRateOverDistance, effectSettings.waterEffect);
            ParticleDeactivatorSwitch(true, mudRateOverDistance, effectSettings.mudEffect);
        }
    }

    /// <summary>
    /// A state of true turns emitters off by setting the rate to 0. A state of false restores the
    /// cached rate for each index.
    /// </summary>
    private void ParticleDeactivatorSwitch(bool state, float[] rateOverDistanceEmptyCache, ParticleSystem[] par)
    {
        for (int i = 0; i < par.Length; i++) 
        {
            if (state)
            {
                var emission = par[i].emission;
                emission.rateOverDistance = 0;
            }

            else if (!state)
            {
                var emission = par[i].emission;
                emission.rateOverDistance = rateOverDistanceEmptyCache[i];
            }
        }
    }

    private void GameObjectActivated(GameObject[] theObject, bool state)
    {
        for (int i = 0; i < theObject.Length; i++)
        {
            theObject[i].SetActive(state);
        }
    }

    private void BallenConditionDirty(bool schmutzRunning, bool ballenSchmutzig)
    {
        // A new timer starts only if none is running. If one is marked running but the duration
        // has reached 0, the duration is restarted instead.
        if (schmutzRunning == false && ballenSchmutzig == true && conditionDur > 0) StartCoroutine(BallenConditionTimerDirt());

        else if (schmutzRunning == true && ballenSchmutzig == true && conditionDur <= 0) conditionDur = conditionDurStartValue;
    }

    /// <summary>
    /// Counts conditionDur down once per frame. With conditionDur 1 at 60 fps this takes about 60
    /// frames, then the dirty and running flags are cleared and the loop ends. conditionDur is
    /// shared with the wet timer.
    /// </summary>
    IEnumerator BallenConditionTimerDirt()
    {
        schmutzRunning = true;

        while (conditionDur > 0)
        {
            conditionDur -= Time.deltaTime;

            if (conditionDur <= 0)
            {
                conditionDur = 0;

                ballenSchmutzig = false;
                schmutzRunning = false;

                yield return null;
            }


            yield return null;
        }


    }

    /// <summary>
    /// Works like the dirty check, using the wet flags and the same shared conditionDur.
    /// </summary>
    private void BallenConditionWet(bool wetRunning, bool ballenNass)
    {
        if (wetRunning == false && ballenNass == true && conditionDur > 0) StartCoroutine(BallenConditionTimerWet());

        else if (wetRunning == true && ballenNass == true && conditionDur <= 0) conditionDur = conditionDurStartValue;
    }

    /// <summary>
    /// Mirrors the dirt timer. At zero it clears ballenNass and wetRunning, and the loop stops
    /// because conditionDur is 0.
    /// </summary>
    IEnumerator BallenConditionTimerWet()
    {
        wetRunning = true;

        while (conditionDur > 0)
        {
            conditionDur -= Time.deltaTime;

            if (conditionDur <= 0)
            {
                conditionDur = 0;

                ballenNass = false;
                wetRunning = false;

                yield return null;
            }


            yield return null;
        }


    }
}
