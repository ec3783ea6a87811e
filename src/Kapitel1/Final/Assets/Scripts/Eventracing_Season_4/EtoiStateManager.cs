/*
 * Drives one etoi through a set of EtoiStates objects held as fields. On each player update, a
 * follower is forced into the follow state when the main player moves (magnitude above 0.1) and is
 * more than 6 units away, unless it is digging. After that, the current state's UpdateState runs.
 * States talk to each other only through this manager's properties, such as homePosition,
 * follower, cleaner and loveTime. ChangeAnimationSet copies another prefab's animation info, parks
 * the etoi in the stateless state while Blink runs, then returns it to the animation state.
 */
using System.Collections;
using UnityEngine;

public sealed class EtoiStateManager : Controller
{
    public Material[] materials;
    public AudioSource[] sounds;

    public MeshRenderer meshRenderer;
    public ParticleSystem[] particle;

    public GameObject[] deactivateObjects;

    /// <summary>
    /// DigToHome teleports here and EtoiLove limits its approach to 6 units from it; EtoiFollow
    /// rewrites it on every update.
    /// </summary>
    public Vector3 homePosition { get; set; }
    /// <summary>
    /// EtoiFollow reads x as an offset along the main player's forward and z as an offset along its
    /// right.
    /// </summary>
    public Vector3 position { get; set; }
    public bool follower { get; set; }
    public bool cleaner { get; set; }
    /// <summary>
    /// A fixedTime before which EtoiAnimation will not enter the love state.
    /// </summary>
    public float loveTime { get; set; }
    public Vector3 dirtCenter { get; set; }

    EtoiStates currentState;

    public EtoiFollow followState = new EtoiFollow();
    public EtoiHome homeState = new EtoiHome();
    public EtoiDig digState = new EtoiDig();
    public EtoiAnimation animationState = new EtoiAnimation();
    public EtoiClean cleanState = new EtoiClean();
    public EtoiHit hitState = new EtoiHit();
    public EtoiLove loveState = new EtoiLove();
    public EtoiStateless statelessState = new EtoiStateless();

    /// <summary>
    /// Here player is the etoi's own body, so the 6-unit test measures etoi to main player. For
    /// example, with the main player moving at 0.5 and 7 units away, followState is entered again
    /// on every such update.
    /// </summary>
    protected sealed override void OnPlayerUpdate(Player player)
    {
        GameObject etoi = meshRenderer.gameObject;
        Player mainPlayer = PlayerInfo.GetMainPlayer();

        if (follower) 
        {
            if (mainPlayer.absoluteMovement.magnitude > 0.1f && Vector3.Distance(mainPlayer.transform.position, player.transform.position) > 6 && currentState != digState)
            {
                SwitchState(followState);
            }
        }

         currentState.UpdateState(this, player);
    }

    void Start()
    {
        homePosition = transform.position;
        currentState = homeState;
        currentState.EnterState(this);
    }

    public void SwitchState(EtoiStates state)
    {
        // currentState is set before EnterState because Home and Animation may call SwitchState
        // from inside EnterState; this order lets that nested choice stand.
        currentState = state;
        foreach (AudioSource sound in sounds)
        {
            sound.Stop();
        }
        state.EnterState(this);
    }

    public EtoiStates GetState()
    {
        return currentState;
    }

    /// <summary>
    /// Copies materials from every GeneralEssenceChange whose kind matches, so the last match wins;
    /// each match needs at least materials.Length entries.
    /// </summary>
    public void ChangeColor(Essence essence, EssenceChange essenceChanges)
    {
        GeneralEssenceChange[] changes = essenceChanges.GetComponents<GeneralEssenceChange>();

        foreach (GeneralEssenceChange change in changes)
        {
            if (essence == change.kind)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = change.materials[i];
                }
            }
        }
    }

    public void ChangeAnimationSet(GameObject prefab)
    {
        FlipSpritePlayerVisuals visuals = prefab.GetComponentInChildren<FlipSpritePlayerVisuals>();

        gameObject.GetComponentInChildren<FlipSpritePlayerVisuals>().animationInfo = visuals.animationInfo;

        SwitchState(statelessState);
        
        StartCoroutine(Blink());
    }

    /// <summary>
    /// Ramps emission from 0 to 10 in eleven 0.1 s steps, swaps to materials[11], then ramps from
    /// 10 back to 0, about 2.3 s in all.
    /// </summary>
    private IEnumerator Blink()
    {
        for (int i = 0; i <= 10; i += 1)
        {
            meshRenderer.material.SetFloat(ShaderID.noRegion.emission, i);
            yield return new WaitForSeconds(0.1f);
        }

        meshRenderer.material = materials[11];

        yield return new WaitForSeconds(0.1f);

        // Emission is set to 10 after the swap so the ramp down starts from full on the new
        // material.
        meshRenderer.material.SetFloat(ShaderID.noRegion.emission, 10);

        for (int i = 10; i >= 0; i -= 1)
        {
            meshRenderer.material.SetFloat(ShaderID.noRegion.emission, i);
            yield return new WaitForSeconds(0.1f);
        }

        SwitchState(animationState);
    }
}
