/*
 * Animates a MeshRenderer by stepping an integer shader property, ShaderID.noRegion.index, through
 * spritesheet frames on a coroutine. The frames are either 0 to count-1 or the explicit indices
 * list. On enable it first waits a random delay, then ApplyChanges derives the per-frame and pause
 * waits from data and starts the frame loop. Each pass plays the frames `loops` times, waits
 * pauseTime if it is non-zero, and invokes endAnimation. ChangeAnimation swaps the data and
 * restarts the loop. The running field holds whichever coroutine is current, so it can be stopped
 * later.
 */
using System;
using System.Collections;
using UltEvents;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MeshSpritesheet : MonoBehaviour {
    [SerializeField]
    private MeshSpritesheetData data;
    [SerializeField]
    private float randomOffset = 1;

    public MeshRenderer renderer;
    [SerializeField]
    protected UltEvent endAnimation;

    private WaitForSeconds refresh;
    private WaitForSeconds pause;
    private IEnumerator running;

    private void Awake() {
        renderer = GetComponent<MeshRenderer>();
        // Creating the event when it is missing gives the later Invoke, and subclasses using +=,
        // an instance to work on.
        if(endAnimation == null)
            endAnimation = new UltEvent();
    }

    private void OnEnable(){
        // Stored before starting so OnDisable can stop the coroutine even during the initial
        // random wait.
        running = FirstRunning();
        StartCoroutine(running);
    }

    private void OnDisable() {
        StopCoroutine(running);
    }

    public void ChangeAnimation(MeshSpritesheetData data) {
        this.data = data;
        ApplyChanges();
    }

    private void ApplyChanges() {
        // A zero pauseTime leaves pause null, and Running then skips the pause wait entirely.
        if(data.pauseTime != 0)
            pause = new WaitForSeconds(data.pauseTime);
        else
            pause = null;

        // An empty array is turned into null so Running only has to test for null. For example,
        // animationTime 1 with count 4 gives 0.25 s per frame, while 1 with indices {0,2,5} gives
        // about 0.333 s per frame.
        if(data.indices == null || data.indices.Length == 0) {
            data.indices = null;
            refresh = new WaitForSeconds(data.animationTime / data.count);
        }else
            refresh = new WaitForSeconds(data.animationTime / data.indices.Length);

        // Replaces whatever coroutine running holds with a fresh Running, so new data always
        // starts from its first frame.
        StopCoroutine(running);
        StartCoroutine(running = Running());
    }

    private IEnumerator FirstRunning() {
        // A zero offset skips the wait; otherwise the instance waits a random 0 to randomOffset
        // seconds so many instances don't flip frames in sync.
        if(randomOffset != 0)
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, randomOffset));

        ApplyChanges();
    }

    private IEnumerator Running() {
        while(true) {
            // For example, loops 2 with indices {3,1} shows frames 3,1,3,1, then waits for the
            // pause, then fires endAnimation, and the outer while repeats this forever.
            for(int i = 0; i < data.loops; i++) {
                if(data.indices == null) {
                    for(byte image = 0; image < data.count; image++) {
                        renderer.material.SetInt(ShaderID.noRegion.index, image);
                        yield return refresh;
                    }
                } else {
                    foreach(var image in data.indices) {
                        renderer.material.SetInt(ShaderID.noRegion.index, image);
                        yield return refresh;
                    }
                }
            }

            if(pause != null) {
                yield return pause;
            }

            // Fires once per full pass, after the pause; a listener that calls ChangeAnimation
            // restarts the coroutine with the new data.
            endAnimation.Invoke();
        }
    }
}
