/*
 * An animal entity runs one state object at a time. FixedUpdate hands control to the current
 * state's UpdateState, and each state moves the animal model, swaps its materials and calls
 * SwitchState to pass control on. Damage sends the animal into flee and, after returnDuration
 * seconds, into return, which fades it back in at its start before handing over to the animation
 * state. The animation and waitTime flags are set by coroutines in AnimalStates and let a state
 * wait across fixed steps.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public abstract class AnimalStateManager : Entity
{
    /// <summary>
    /// The state whose UpdateState runs each fixed step; SwitchState replaces it.
    /// </summary>
    protected AnimalStates currentState;

    [SerializeField]
    private float returnDuration = 8f;

    [SerializeField]
    private UltEvent onDamage;

    public Material fleeLeft;
    public Material fleeRight;
    public Material walkLeft;
    public Material walkRight;
    public Material warn;
    public Material turnLeft;
    public Material turnRight;
    public Material[] idleLeft;
    public Material[] idleRight;
    public GameObject animal;

    [HideInInspector]
    public Vector3 startPosition;
    [HideInInspector]
    public Vector3 goalPosition;
    [HideInInspector]
    public MeshRenderer meshRenderer;

    /// <summary>
    /// True while a turn or idle animation plays; the walk state does nothing meanwhile.
    /// </summary>
    [HideInInspector]
    public bool animation = false;
    [HideInInspector]
    public bool isLeft = false;
    /// <summary>
    /// True while a WaitingTime coroutine runs. The walk state uses it as a walk time limit, and
    /// the flee state as a start delay.
    /// </summary>
    [HideInInspector]
    public bool waitTime;

    [HideInInspector]
    public GameObject particle;

    [HideInInspector]
    public AnimalWalkState walkState;
    [HideInInspector]
    public AnimalFleeState fleeState;
    [HideInInspector]
    public AnimalReturnState returnState;
    [HideInInspector]
    public AnimalAnimationState animationState;
    [HideInInspector]
    public AnimalTurnState turnState;
    [HideInInspector]
    public AnimalWaitState waitState;

    void FixedUpdate()
    {
        currentState.UpdateState(this);
    }

   public void SwitchState(AnimalStates state)
   {
        // The new state is stored before EnterState, so a state that switches again from
        // EnterState is not overwritten.
        currentState = state;
        OnSwitchState();
        state.EnterState(this);
   }

    protected virtual void OnSwitchState() { }

    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        onDamage.Invoke();
        SwitchState(fleeState);
        // Each hit schedules its own switch to returnState after returnDuration seconds.
        Utilities.InvokeDelayed(this, () => SwitchState(returnState), returnDuration);
    }
}

public abstract class AnimalStates
{
    public abstract void EnterState(AnimalStateManager animal);
    public abstract void UpdateState(AnimalStateManager animal);

    public IEnumerator Turning(bool left, AnimalStateManager animal)
    {
        animal.animation = true;
        animal.isLeft = left;

        animal.meshRenderer.material = left ? animal.turnLeft : animal.turnRight;
        // Stores the current time in the material's start-time property, then waits the material's
        // own loop time before showing the walk material.
        animal.meshRenderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);

        yield return new WaitForSeconds(animal.meshRenderer.material.GetFloat(ShaderID.noRegion.loopTime));

        if (left)
        {
            animal.meshRenderer.material = animal.walkLeft;
        }
        else
        {
            animal.meshRenderer.material = animal.walkRight;
        }
        animal.animation = false;
    }

    public IEnumerator AnimatingTime(AnimalStateManager animal)
    {
        animal.animation = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.5f));
        animal.animation = false;
    }

    public IEnumerator WaitingTime(AnimalStateManager animal, float time)
    {
        animal.waitTime = true;

        yield return new WaitForSeconds(time);

        animal.waitTime = false;
    }
}

public class AnimalWalkState : AnimalStates
{
    private Vector3 goalPosition;
    Transform _myTransform;

    public override void EnterState(AnimalStateManager animal)
    {
        _myTransform = animal.animal.transform;
        UnityEngine.Camera mainCamera = UnityEngine.Camera.main;

        // The goal is a random point within 2 units on X and Z. Once the animal is 2 or more units
        // from its start, it heads home instead.
        goalPosition = _myTransform.position + new Vector3(UnityEngine.Random.Range(-2f, 2f), 0, UnityEngine.Random.Range(-2f, 2f));

        if (Vector3.Distance(_myTransform.position, animal.startPosition) >= 2)
        {
            goalPosition = animal.startPosition;
        }

        if (mainCamera)
        {
            // Left or right is judged on screen: if the goal has a smaller camera-space x than the
            // animal, the animal moves left. The turn animation plays only when the facing
            // changes.
            if (mainCamera.transform.InverseTransformPoint(goalPosition).x - mainCamera.transform.InverseTransformPoint(_myTransform.position).x < 0)
            {
                if (!animal.isLeft)
                {
                    animal.StartCoroutine(Turning(true, animal));
                }
                else
                {
                    animal.meshRenderer.material = animal.walkLeft;
                }
            }
            else
            {
                if (animal.isLeft)
                {
                    animal.StartCoroutine(Turning(false, animal));
                }
                else
                {
                    animal.meshRenderer.material = animal.walkRight;
                }
            }
        }
        animal.StartCoroutine(WaitingTime(animal, 2f));
    }

    public override void UpdateState(AnimalStateManager animal)
    {
        if (animal.animation)
            return;

        // The walk ends on arrival within 0.3 units or when the 2-second wait expires. Until then
        // the animal moves at 2 units per second.
        if (Vector3.Distance(_myTransform.position, goalPosition) < 0.3f || !animal.waitTime)
        {
            animal.SwitchState(animal.animationState);
        }

        _myTransform.position = Vector3.MoveTowards(_myTransform.position, goalPosition, Time.fixedDeltaTime * 2f);
    }
}

public class AnimalFleeState : AnimalStates
{
    private Vector3 direction;
    private GameObject player;
    private bool triggered = false;
    UnityEngine.Camera cam;

    Transform _myTransform;

    public override void EnterState(AnimalStateManager animal)
    {
        _myTransform = animal.animal.transform;
        cam = UnityEngine.Camera.main;

        player = PlayerInfo.GetMainPlayer().gameObject;
        // The flee direction is the player's facing at the moment of entry.
        direction = player.transform.forward;
        animal.meshRenderer.material = animal.warn;

        // Gravity stays off while fleeing; the return state turns it back on.
        animal.animal.GetComponent<Rigidbody>().useGravity = false;

        // A random delay of 0.1 to 0.5 seconds passes, showing the warn material, before running.
        animal.StartCoroutine(WaitingTime(animal, UnityEngine.Random.Range(0.1f, 0.5f)));
    }

    public override void UpdateState(AnimalStateManager animal)
    {
        if (animal.waitTime)
            return;

        // triggered makes the flee material and particle setup run once per flight. It is cleared
        // before leaving, so the next flight repeats the setup.
        if (!triggered)
        {
            bool left = cam.transform.InverseTransformPoint(_myTransform.position + direction).x - cam.transform.InverseTransformPoint(_myTransform.position).x < 0;
            animal.meshRenderer.material = left ? animal.fleeLeft : animal.fleeRight;

            if (animal.particle)
            {
                animal.particle.SetActive(true);
            }
            triggered = true;
        }

        // The target is one unit ahead, so each step is the full 12 × fixedDeltaTime, e.g. 0.24
        // units at 0.02 s.
        _myTransform.position = Vector3.MoveTowards(_myTransform.position, _myTransform.position + direction, Time.fixedDeltaTime * 12);

        // Beyond 2 units from the start, alpha drops by 0.02 each step. Starting from 1, that
        // takes 50 steps before switching to the wait state.
        if (Vector3.Distance(_myTransform.position, animal.startPosition) >= 2)
        {
            Color tint = animal.meshRenderer.material.GetColor(ShaderID.noRegion.tint);
            if (tint.a <= 0)
            {
                triggered = false;
                if (animal.particle)
                {
                    animal.particle.SetActive(false);
                }

                animal.SwitchState(animal.waitState);
            }
            animal.meshRenderer.material.SetColor(ShaderID.noRegion.tint, tint - new Color(0, 0, 0, 0.02f));
        }
    }
}

public class AnimalReturnState : AnimalStates
{
    Transform _myTransform;

    public override void EnterState(AnimalStateManager animal)
    {
        _myTransform = animal.animal.transform;
        // Range(0, 2) yields 0 or 1, a coin toss for the idle side.
        int random = UnityEngine.Random.Range(0, 2);
        bool left = false;
        if (random == 0)
            left = true;

        // The index is drawn from idleLeft's length but used for idleRight too, so idleRight needs
        // at least as many entries.
        random = UnityEngine.Random.Range(0, animal.idleLeft.Length);
        animal.meshRenderer.material = left ? animal.idleLeft[random] : animal.idleRight[random];

        animal.animal.GetComponent<Rigidbody>().useGravity = true;

        // The animal reappears at its start, fully transparent.
        _myTransform.position = animal.startPosition;
        animal.meshRenderer.material.SetColor(ShaderID.noRegion.tint, new Color(1, 1, 1, 0));
    }

    public override void UpdateState(AnimalStateManager animal)
    {
        Color tint = animal.meshRenderer.material.GetColor(ShaderID.noRegion.tint);
        // Alpha rises by 0.01 per fixed step, so a fade-in takes 100 steps before the animation
        // state takes over.
        if (tint.a < 1)
        {
            animal.meshRenderer.material.SetColor(ShaderID.noRegion.tint, tint + new Color(0, 0, 0, 0.01f));
        }
        else animal.SwitchState(animal.animationState);
    }
}
