/*
 * Drives a two-sided puzzle. When the essence of the left or right bale object changes, its
 * position in essencesInOrder decides whether that side plays its animation and drops, and the
 * door's state follows from both sides. Index 0 does nothing, and index 1 only re-shakes the door.
 * Any other index, including -1 for an essence not in the list, moves a side. The right side can
 * stop halfway while rightBlocked and finish later once unblocked. When both sides are down, the
 * door opens and solutionEvent is invoked.
 */
using UnityEngine;
using UltEvents;
using System.Collections;
using System.Collections.Generic;

public sealed class SchweineTorBallen : MonoBehaviour
{
    public enum State { Up, Mid, Down }

    public bool rightBlocked { get; set; } = true;

    [SerializeField] private EssenceObject ballenL;
    [SerializeField] private EssenceObject ballenR;

    [SerializeField] private string leftAnim = "ballen_links";
    [SerializeField] private string rightAnim = "ballen_rechts";

    [SerializeField] private Essence hayEssence;
    [SerializeField] private List<Essence> essencesInOrder;

    [SerializeField] private ParticleSystem auslassPartL;
    [SerializeField] private ParticleSystem auslassPartR;

    [SerializeField] private ParticleSystem doorPart;
    [SerializeField] private string doorShakeAnim = "door_shake";
    [SerializeField] private float doorParticlesUpTime = 0;

    private Animator animator;

    private bool leftDown = false;
    private bool rightDown = false;

    /// <summary>
    /// Serialized, so a side can start in another state.
    /// </summary>
    [SerializeField] private State stateL = State.Up;
    [SerializeField] private State stateR = State.Up;
    [SerializeField] private State stateDoor = State.Down;

    [SerializeField] private UltEvent solutionEvent;
    
    private void Start()
    {
        animator = GetComponent<Animator>();
        ballenL.applyEvent += CheckForActionLeft;
        ballenR.applyEvent += CheckForActionRight;
    }

    private void CheckForActionLeft()
    {
        var id = essencesInOrder.IndexOf(ballenL.currentEssence);
        // The left side acts only while Up; once it is Down, further changes are ignored.
        if (stateL != State.Up) return;
        if (id == 0) return;
        else if (id == 1) UpdateDoor();
        else
        {
            animator.Play(leftAnim, 0);
            auslassPartL.Play();
            stateL = State.Down;
            UpdateDoor();
        }
    }
    private void CheckForActionRight()
    {
        var id = essencesInOrder.IndexOf(ballenR.currentEssence);
        switch (stateR)
        {
            case State.Up:
                if (id == 0) return;
                else if (id == 1) UpdateDoor();
                else
                {
                    animator.Play(rightAnim, 1);
                    auslassPartR.Play();
                    // While blocked, the animation plays but PauseAnimation halts it halfway,
                    // leaving the side in Mid.
                    if (rightBlocked)
                    {
                        StartCoroutine(PauseAnimation(1, "speedR"));
                        stateR = State.Mid;
                        UpdateDoor();
                    }
                    else
                    {
                        stateR = State.Down;
                        UpdateDoor();
                    }
                }
                break;
            case State.Mid:
                // Mid waits for rightBlocked to clear and a moving essence with index above 1; -1
                // is ignored here.
                if (rightBlocked) return;
                if (id <= 1) return;
                // Restarts the halted animation by setting speedR to 0.8.
                ResumeAnimation("speedR", 0.8f);
                auslassPartR.Play();
                stateR = State.Down;
                UpdateDoor();
                break;
            case State.Down:
                break;
        }
    }

    private IEnumerator PauseAnimation(int layer, string parameter)
    {
        // Waiting to the end of the frame lets GetCurrentAnimatorStateInfo read the state that
        // Play just started.
        yield return new WaitForEndOfFrame();
        // Halts after half the state's length: a 2-second clip stops at 1 second when its speed
        // parameter is zeroed.
        float time = animator.GetCurrentAnimatorStateInfo(layer).length / 2;
        yield return new WaitForSeconds(time);
        animator.SetFloat(parameter, 0);
        // Layer 1 is the right side's layer, so the right particles stop; any other layer stops
        // the left ones.
        if (layer == 1)
            auslassPartR.Stop();
        else
            auslassPartL.Stop();
    }

    private void ResumeAnimation(string parameter, float speed)
    {
        animator.SetFloat(parameter, speed);
    }

    private void UpdateDoor()
    {
        UpdateDoorState();
        UpdateDoorVisuals();
    }

    private void UpdateDoorState()
    {
        // Both sides down opens the door and invokes solutionEvent. Exactly one down, or both Mid,
        // leaves the door Mid; anything else keeps it Down.
        if (stateL == State.Down && stateR == State.Down)
        {
            stateDoor = State.Up;
            solutionEvent.Invoke();
        }
        else if (stateL == State.Down ^ stateR == State.Down)
        {
            stateDoor = State.Mid;
        }
        else if (stateL == State.Mid && stateR == State.Mid)
        {
            stateDoor = State.Mid;
        }
        else
        {
            stateDoor = State.Down;
        }
    }

    private void UpdateDoorVisuals()
    {
        // Every update shakes the door on layer 3 and runs its particles for doorParticlesUpTime
        // seconds.
        animator.Play(doorShakeAnim, 3);
        doorPart.Play();
        StartCoroutine(StopParticles(doorParticlesUpTime, doorPart));
        // These bools are only ever set to true here, and a Down door changes neither.
        if (stateDoor == State.Mid)
            animator.SetBool("doorMid", true);
        if (stateDoor == State.Up)
            animator.SetBool("doorUp", true);
    }

    private IEnumerator StopParticles(float delay, ParticleSystem part)
    {
        yield return new WaitForSeconds(delay);
        part.Stop();
    }
}
