/*
 * Runs a timed round loop. TriggerPuzzle starts the first round once; SpawnRollCycler then plays
 * the lift animation and a looping tick, and StartRound waits roundTime before DisableCycler hides
 * and resets the cycler. StartingCheckSequenze asks each plate to check its material. Three
 * correct plates play the success sound and complete the puzzle; otherwise the plates reset and a
 * new round starts. Completion sets the inherited finished flag, spawns gems and fires onFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class MayaPlatePuzzle : Puzzle
{
    [SerializeField]
    private float roundTime = 30f;

    [SerializeField]
    private float roundPauseTime = 5f;

    [SerializeField]
    private float checkPause = 3f;

    [SerializeField]
    private MayaPlate[] mayaPlates;

    [SerializeField]
    private GameObject cycler;

    [SerializeField]
    private Transform disabledLocation;

    [SerializeField]
    private GameObject disableParticlePrefab;

    [SerializeField]
    private UltEvents.UltEvent onFinish;

    [SerializeField]
    private AudioClip clockTicking;

    [SerializeField]
    private AudioClip rightMaterial;

    [SerializeField]
    private AudioClip wrongMaterial;

    AudioSource audioHandler;

    /// <summary>
    /// This flag is set on the first trigger and never cleared, so later rounds are started only by
    /// the check sequence.
    /// </summary>
    bool triggered;

    float roundStartTime;

    private void Start()
    {
        audioHandler = GetComponent<AudioSource>();
    }

    //ends the puzzle and spawns gems
    public void Complete()
    {
        finishedPuzzle = true;
        // A GemSpawner must exist in the scene when the puzzle completes.
        StartCoroutine(FindObjectOfType<GemSpawner>().SpawnGems());
        onFinish.Invoke();
    }

    //starts puzzle
    public void TriggerPuzzle()
    {
        if (triggered || finishedPuzzle) return;

        triggered = true;
        SpawnRollCycler();
    }

    //spawns cycler
    public void SpawnRollCycler()
    {
        GetComponent<Animator>().Play("liftCyclerUp");

        PlaySoundEffect(clockTicking, true);

        StartCoroutine(StartRound());
    }

    private IEnumerator StartRound()
    {
        Animator anim = GetComponent<Animator>();
        yield return new WaitForSeconds(2f);
        // The lift animation gets 2 seconds to play before the animator is switched off.
        anim.enabled = false;
        // The 2 seconds already waited count toward the round, so with roundTime 30 the cycler is
        // disabled about 28 seconds after the wait, polled once per second.
        roundStartTime = Time.time - 2;

        while (roundStartTime + roundTime > Time.time)
        {
            yield return new WaitForSeconds(1f);
        }

        // Yielding on DisableCycler makes the check wait until the cycler is reset and
        // roundPauseTime has passed.
        yield return StartCoroutine(DisableCycler(anim));
        StartCoroutine(StartingCheckSequenze());
    }

    //disables the cycler and let it reset
    private IEnumerator DisableCycler(Animator anim)
    {
        Instantiate(disableParticlePrefab, cycler.transform.position + Vector3.down, disableParticlePrefab.transform.rotation);
        yield return new WaitForSeconds(0.3f);
        // A jump is requested only while the cycler is driven by physics.
        if (!cycler.GetComponent<Rigidbody>().isKinematic)
            cycler.GetComponent<DynamicRollball>().Jump(true);
        audioHandler.Stop();
        cycler.GetComponent<MeshRenderer>().enabled = false; //disable cycler after 0.3s to hopefully hide the janky jump
        yield return new WaitForEndOfFrame();
        // ResetCycler turns the animator back on, fires its ResetAnimation trigger and moves the
        // cycler to disabledLocation.
        ResetCycler(anim);
        yield return new WaitForSeconds(roundPauseTime);
        cycler.GetComponent<MeshRenderer>().enabled = true; //re-enable mesh after a reset is triggered
    }

    //checks if all plates have their target material
    private IEnumerator StartingCheckSequenze()
    {
        byte correct = 0;

        foreach (var p in mayaPlates)
        {
            if (p.CheckMaterial())
                correct++;
        }

        //if all 3 plates are correct 
        if (correct == 3)
        {
            PlaySoundEffect(rightMaterial, false);
            yield return new WaitForSeconds(checkPause);
            Complete();
            // yield break skips the reset, so the plates stay lit with their results.
            yield break;
        }
        else
        {
            PlaySoundEffect(wrongMaterial, false);
            yield return new WaitForSeconds(1f);
        }

        ResetPlates();
        // SpawnRollCycler starts a new StartRound coroutine, so rounds repeat until a check
        // succeeds.
        SpawnRollCycler();
    }

    private void ResetPlates()
    {
        foreach (var p in mayaPlates)
            p.Reset();
    }

    private void ResetCycler(Animator anim)
    {
        anim.enabled = true;
        anim.SetTrigger("ResetAnimation");
        cycler.transform.position = disabledLocation.position;
    }

    //plays sound effect, either once (check result) or looped (clock ticking)
    private void PlaySoundEffect(AudioClip clip, bool loop)
    {
        // One AudioSource serves every clip, so each call replaces whatever was playing.
        audioHandler.clip = clip;
        audioHandler.loop = loop;
        audioHandler.Play(); 
    }
}
