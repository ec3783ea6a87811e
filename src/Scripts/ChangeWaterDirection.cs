/*
 * Sets a course's material, flow direction and own essence from the essences of its left and right
 * waterfalls, and switches spray, smoke and lava bubble effects to match. Changes on the left or
 * right waterfall rerun the whole evaluation. The middle waterfall only affects the middle
 * effects. Effects read the course's own essence, so the course must be refreshed before the
 * effects.
 */
using UnityEngine;

[RequireComponent(typeof(EssenceObject))]
[RequireComponent(typeof(Renderer))]
public sealed class ChangeWaterDirection : MonoBehaviour
{
    enum Direction { Left, Right, Still }

    [SerializeField] EssenceObject waterfallLeft;
    [SerializeField] EssenceObject waterfallMiddle;
    [SerializeField] EssenceObject waterfallRight;
    [SerializeField] Essence waterEssence;
    [SerializeField] Essence iceEssence;
    [SerializeField] Essence lavaEssence;
    [SerializeField] Material waterCourseLeft;
    [SerializeField] Material waterCourseRight;
    [SerializeField] Material waterCourseStill;
    [SerializeField] Material lavaCourseLeft;
    [SerializeField] Material lavaCourseRight;
    [SerializeField] Material lavaCourseStill;
    /// <summary>
    /// Holds Left, the enum's first value, until RefreshCourse picks a branch.
    /// </summary>
    Direction direction;
    
    [SerializeField] GameObject smokeLeft, smokeMiddle, smokeRight;
    [SerializeField] GameObject gischtLeft, gischtMiddle, gischtRight;
    [SerializeField] GameObject[] lavabubbles;

    [SerializeField] Animator  animator;

    /// <summary>
    /// Reads the course essence that RefreshCourse writes, which is why RefreshEssence runs
    /// RefreshCourse first.
    /// </summary>
    bool burningLava => essence.currentEssence == lavaEssence;

    Renderer renderer;
    EssenceObject essence;

    void Awake()
    {
        renderer = GetComponent<Renderer>();
        essence = GetComponent<EssenceObject>();
    }

    void Start()
    {
        smokeLeft.SetActive(false);
        smokeMiddle.SetActive(false);
        smokeRight.SetActive(false);

        RefreshEssence();
        waterfallLeft.applyEvent += RefreshEssence;
        waterfallRight.applyEvent += RefreshEssence;
        // The middle waterfall never changes the course, so its event only refreshes the middle
        // effects.
        waterfallMiddle.applyEvent += RefreshEffectsMiddle;
    }

    void RefreshEssence()
    {
        RefreshCourse();
        RefreshEffects();
    }

    void SetDirection(Direction direction)
    {
        // Still only records the field. The animator's Left and Right bools keep their last
        // values.
        if (direction != Direction.Still)
        {
            animator.SetBool("Left", direction == Direction.Left);
            animator.SetBool("Right", direction == Direction.Right);
        }
        this.direction = direction;
    }

    void RefreshCourse()
    {
        if (waterfallLeft.currentEssence == waterEssence && waterfallRight.currentEssence == iceEssence)
        {
            // Water on one side with ice on the other gives a flowing water course. Left water
            // with right ice picks Right, and the mirror case picks Left.
            renderer.material = waterCourseRight;
            SetDirection(Direction.Right);
            essence.currentEssence = waterEssence;
        }
        else if (waterfallLeft.currentEssence == iceEssence && waterfallRight.currentEssence == waterEssence)
        {
            renderer.material = waterCourseLeft;
            SetDirection(Direction.Left);
            essence.currentEssence = waterEssence;
        }
        else if (waterfallLeft.currentEssence == waterfallRight.currentEssence && (waterfallLeft.currentEssence == waterEssence || waterfallLeft.currentEssence == iceEssence))
        {
            // Two water sides or two ice sides give still water.
            renderer.material = waterCourseStill;
            SetDirection(Direction.Still);
            essence.currentEssence = waterEssence;
        }



        else if (waterfallLeft.currentEssence == lavaEssence && waterfallRight.currentEssence == iceEssence)
        {
            // Lava against ice follows the same side rule as water: left lava with right ice picks
            // Right.
            renderer.material = lavaCourseRight;
            SetDirection(Direction.Right);
            essence.currentEssence = lavaEssence;
        }
        else if (waterfallLeft.currentEssence == iceEssence && waterfallRight.currentEssence == lavaEssence)
        {
            renderer.material = lavaCourseLeft;
            SetDirection(Direction.Left);
            essence.currentEssence = lavaEssence;
        }
        else if (waterfallLeft.currentEssence == lavaEssence || waterfallRight.currentEssence == lavaEssence)
        {
            // Lava with water or on both sides gives still lava. If no branch matches, the course
            // keeps its previous material, direction and essence.
            renderer.material = lavaCourseStill;
            SetDirection(Direction.Still);
            essence.currentEssence = lavaEssence;
        }
    }

    void RefreshEffects()
    {
        // Only ice on both sides counts as frozen.
        bool doubleFrozen = waterfallLeft.currentEssence == iceEssence && waterfallRight.currentEssence == iceEssence;

        // Spray shows for a water course unless both sides are ice. Left water with right ice
        // shows spray, and two ice sides show none.
        bool steam = !burningLava && !doubleFrozen;
        gischtLeft.SetActive(steam);
        gischtRight.SetActive(steam);
        gischtMiddle.SetActive(steam);

        // Bubbles show only for still lava, for example lava on both sides or lava with water.
        bool active = burningLava && direction == Direction.Still;
        for (int i = 0; i < lavabubbles.Length; i++)
        {
            lavabubbles[i].SetActive(active);
        }

        // Smoke on a side marks water meeting lava. Left water with right lava gives still lava
        // with smokeLeft on.
        smokeLeft.SetActive(burningLava && waterfallLeft.currentEssence == waterEssence);
        smokeRight.SetActive(burningLava && waterfallRight.currentEssence == waterEssence);

        // Called last so the middle check can override the gischtMiddle value set above.
        RefreshEffectsMiddle();
    }

    void RefreshEffectsMiddle()
    {
        // && binds tighter than ||, so this is an exclusive or. Smoke shows when exactly one of
        // the middle waterfall and the course is lava.
        if (waterfallMiddle.currentEssence == lavaEssence && !burningLava || waterfallMiddle.currentEssence != lavaEssence && burningLava)
        {
            gischtMiddle.SetActive(false);
            smokeMiddle.SetActive(true);
        }
        else
        {
            // gischtMiddle is untouched here and keeps whatever RefreshEffects last set.
            smokeMiddle.SetActive(false);
        }
    }
}
