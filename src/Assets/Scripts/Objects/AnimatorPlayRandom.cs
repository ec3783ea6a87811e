/*
 * Replays the Lavablase animation at random intervals. Once the layer-0 clip is nearly finished,
 * the renderer is hidden and a countdown runs. At zero the renderer is shown, the clip restarts,
 * and the next delay is drawn between minimumTime and maximumTime.
 */
using UnityEngine;

public sealed class AnimatorPlayRandom : MonoBehaviour
{
    private Animator thisAnimator;
    private Renderer thisRenderer;
    [SerializeField] private float minimumTime;
    [SerializeField] private float maximumTime = 1;
    /// <summary>
    /// Starts at 0, so the first time the clip finishes it replays at once.
    /// </summary>
    private float wait;

    void Awake()
    {
        this.thisAnimator = GetComponent<Animator>();
        this.thisRenderer = GetComponent<Renderer>();
    }

    void Update()
    {
        if(this.thisAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f) //If animation is havin been played once
        {
            if(this.wait <= 0) //If the Timer's reached the value
            {
                this.thisRenderer.enabled = true;
                this.thisAnimator.Play("Lavablase");
                this.wait = Random.Range(this.minimumTime, this.maximumTime);
            }
            else //If it's still waitng
            {

                this.thisRenderer.enabled = false;
                this.wait -= Time.deltaTime;

            }
        }
    }
}
