/*
 * Switches the arena between its water and lava looks. ChangeToLava turns crystals, walls, fog and
 * platforms to lava, puts the Stampfer into Hurt unless phase 3 is set, and arms resetTimer.
 * Update counts that timer down and, when it expires, restores the water look, resets the floor
 * essence and the held essence, and resets each platform except the first. ResetWater restores
 * water without the timer. During phase 3 the countdown holds until the Stampfer is dead.
 */
using UnityEngine;

// ####################################################################
// #################### Region: StampferLava ##########################
// ####################################################################

#region Region: StampferLava
public sealed class StampferLavaSwitch : MonoBehaviour
{
    [SerializeField] private float maxTimer;

    [SerializeField] private EssenceObject[] crystals;
    [SerializeField] private MeshRenderer[] walls;
    [SerializeField] private ParticleSystem fog;

    [SerializeField] private GameObject[] waterOnly;
    [SerializeField] private GameObject[] lavaOnly;

    [SerializeField] private Material wandLava;
    [SerializeField] private Material wandWasser;

    [SerializeField] private Essence lavaKind;
    [SerializeField] private Essence wasserKind;

    [SerializeField] private Animator stampferAnim;
    [SerializeField] private Animator lavaScan;
    [SerializeField] private Animator bolderAnim;

    [SerializeField] private Animator[] lavaPlattforms;

    [SerializeField] private GameObject finalPlate;

    private Material[] waterCrystalMaterials;
    [SerializeField] private Essence lavaCrystalEssence;

    /// <summary>
    /// Set to maxTimer by ChangeToLava; static, so all instances share it.
    /// </summary>
    public static float timer;
    public float resetTimer;

    private bool floorIsLava;

    /// <summary>
    /// The EssenceObject on this same object, fetched in Awake.
    /// </summary>
    private EssenceObject floor;

    private void Awake()
    {
        foreach (var crystal in crystals)
        {
            crystal.ResetToDefault();
        }

        floor = GetComponent<EssenceObject>();
    }

    public void ChangeToLava()
    {
        // Entering Hurt lets StampferHealth count hits; in phase 3 this step is skipped.
        if (!stampferAnim.GetBool("phase3"))
        {
            StampferFight.self.phase = StampferFight.Phase.Hurt;
            stampferAnim.SetTrigger("lava");
        }

        foreach (var crystal in crystals)
        {
            crystal.TryChangeEssence(lavaCrystalEssence);
        }
        foreach (var wall in walls)
        {
            wall.material = wandLava;
        }
        foreach (var lavaObj in lavaOnly)
        {
            lavaObj.SetActive(true);
        }
        foreach (var waterObj in waterOnly)
        {
            waterObj.SetActive(false);
        }
        lavaScan.speed = 100f;

        var main = fog.main;
        main.startColor = new Color(0f, 0f, 0f, 255f);

        foreach (var plattform in lavaPlattforms)
        {
            plattform.enabled = true;
        }

        // With maxTimer 10, for example, the water look returns about 10 seconds after this call,
        // counted down in Update.
        timer = maxTimer;
        resetTimer = maxTimer;
        floorIsLava = true;
    }

    /// <summary>
    /// Rebind plus Update(0) snaps the platform to its default pose, and disabling the Animator
    /// holds it there until something enables it again, as ChangeToLava does for lavaPlattforms.
    /// </summary>
    public void ResetPlattform(Animator plattform)
    {
        plattform.Rebind();
        plattform.Update(0f);
        plattform.enabled = false;
    }

    public void ResetWater()
    {
        // In phase 3 the lava look stays.
        if (stampferAnim.GetBool("phase3"))
        {
            return;
        }

        floor.TryChangeEssence(wasserKind);
        Inventory.essence = null;

        foreach (var wall in walls)
        {
            wall.material = wandWasser;
        }
        foreach (var crystal in crystals)
        {
            crystal.ResetToDefault();
        }
        foreach (var lavaObj in lavaOnly)
        {
            lavaObj.SetActive(false);
        }
        foreach (var waterObj in waterOnly)
        {
            waterObj.SetActive(true);
        }
    }

    private void Update()
    {
        if (!floorIsLava)
        {
            return;
        }

        // In phase 3 the countdown pauses while the Stampfer lives; after its death the lava
        // reverts and the final plate appears.
        if (stampferAnim.GetBool("phase3") && !StampferHealth.stampferDead)
        {
            return;
        }

        if (resetTimer > 0)
        {
            resetTimer -= Time.deltaTime;
        }
        else
        {
            // Only if the Stampfer is still in Hurt does the first platform animate back and the
            // Stampfer reset.
            if (StampferFight.self.phase == StampferFight.Phase.Hurt)
            {
                lavaPlattforms[0].SetTrigger("back");
                stampferAnim.SetTrigger("reset");
            }
            resetTimer = maxTimer;

            lavaScan.speed = 1f;

            var main = fog.main;
            main.startColor = new Color(255f, 255f, 255f, 255f);

            foreach (var wall in walls)
            {
                wall.material = wandWasser;
            }
            foreach (var crystal in crystals)
            {
                crystal.ResetToDefault();
            }
            foreach (var lavaObj in lavaOnly)
            {
                lavaObj.SetActive(false);
            }
            foreach (var waterObj in waterOnly)
            {
                waterObj.SetActive(true);
            }

            floor.TryChangeEssence(wasserKind);
            Inventory.essence = null;


            foreach (var plattform in lavaPlattforms)
            {
                // The first platform is skipped because it got the back trigger instead; the
                // comparison uses Unity object equality, so any entry equal to the first is
                // skipped too.
                if (plattform != lavaPlattforms[0])
                {
                    ResetPlattform(plattform);
                }
            }

            if (StampferHealth.stampferDead)
            {
                finalPlate.SetActive(true);
            }
        
            // Ends the lava period, so Update idles until the next ChangeToLava.
            floorIsLava = false;
        }
    }
}
#endregion
