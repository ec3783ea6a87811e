/*
 * Moves a floating cursor beside a player and points its looker. The cursor follows a chain of
 * State targets, or, when none is set, a swaying spot behind the player as seen from the camera.
 * Target and Untarget swap the active State from outside, and FixedUpdate moves toward it and
 * steps the chain forward when the goal is reached. Update switches the gaze between the player
 * and the camera on random timers. RefreshPlayer must assign the player before the first Update or
 * FixedUpdate runs.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(Speech))]
public sealed class PlayerCursor : MonoBehaviour
{
    [System.Serializable]
    public sealed class State
    {
        public OffsetTransform target;
        public byte priority;
        public float speed;
        public float speedExponent;
        public Utilities.Call goalCall;
        public string textKey;
        public State next;

        public State(OffsetTransform target, byte priority, float speed, float speedExponent = 0f, Utilities.Call goalCall = null, string text = null, State next = null)
        {
            this.target = target;
            this.priority = priority;
            this.speed = speed;
            this.speedExponent = speedExponent;
            this.goalCall = goalCall;
            this.textKey = text;
            this.next = next;
        }

        /// <summary>
        /// Returns speed times distance to the power of speedExponent. With exponent 0 the speed is
        /// constant, so speed 10 gives 10 at any distance. With exponent 1 it grows with distance,
        /// so speed 2 at distance 3 gives 6 and the cursor slows as it closes in.
        /// </summary>
        public float Speed(float distance)
        {
            return speed * Mathf.Pow(distance, speedExponent);
        }
    }

    [SerializeField]
    private float focusPlayerMinTime = 1f;

    [SerializeField]
    private float focusPlayerMaxTime = 1f;

    [SerializeField]
    private float focusCameraMinTime = 1f;

    [SerializeField]
    private float focusCameraMaxTime = 1f;

    [SerializeField]
    private float defaultFollowSpeed = 1f;

    [SerializeField]
    private float defaultFollowSpeedExponent = 1f;

    private float currentRotationSpeed;

    private float currentRotation;

    [SerializeField]
    private float randomRotationAcceleration = 4f;

    [SerializeField]
    private float revertAccelerationStrength = 4f;

    [SerializeField]
    private float sideRange = 0.75f;

    [SerializeField]
    private float rotationFriction = 1f;

    [SerializeField]
    private float playerDistance = 1f;

    [SerializeField]
    private float playerHeight = 1.2f;

    private Vector3 cameraForward;

    private bool atGoal;

    [SerializeField]
    private float maxLookSpeed = 360f;

    [SerializeField]
    private float avoidFlatAngles = 4f;

    private Vector3 targetPositionDirect;

    private State state;

    private Speech speech;

    private Transform _myTransform;

    private Transform lookTransform;

    [SerializeField]
    private Transform looker;

    [SerializeField]
    private GameObject trail;

    [SerializeField]
    private float rotationSpeed = 0.25f;

    [SerializeField]
    private float offset = 0.25f;

    [SerializeField]
    private float randomness = 4f;

    private Vector3 randomOffset = Vector3.forward;

    private Vector3 randomAxis = Vector3.up;

    private float focusEndTime;

    private bool focusPlayer;

    private Player player;

    /// <summary>
    /// Advances a one-dimensional sway in which the restoring term (r² − s²)·r·k/s² settles at
    /// ±sideRange and pushes away from 0. With s = 0.75 and k = 4, at r = 0.375 the term is −1.125,
    /// which pushes the sway outward. At r = 1 it is about 3.11, which pulls the sway back. The
    /// random push changes sign with a sine of period 2π² seconds, roughly 19.7 s.
    /// </summary>
    private void UpdateRotation()
    {
        float ACCELERATION = (currentRotation - sideRange) * (currentRotation + sideRange) * currentRotation * revertAccelerationStrength / (sideRange * sideRange);
        float RandomAcceleration = Mathf.Sin(Time.fixedTime / 3.1415927f) * Random.Range(0f, 1f) * randomRotationAcceleration;
        currentRotationSpeed += (RandomAcceleration - ACCELERATION) * Time.fixedDeltaTime;

        // Damps the sway speed each tick by the fraction that Utilities.HalfTimeFactor gives for
        // rotationFriction.
        currentRotationSpeed -= currentRotationSpeed * Utilities.HalfTimeFactor(rotationFriction, Time.fixedDeltaTime);

        currentRotation += currentRotationSpeed * Time.fixedDeltaTime;
    }

    /// <summary>
    /// Builds a fresh priority-0 State each tick without storing it, so any Target call replaces
    /// it. It also refreshes cameraForward, which Update uses, so that value only changes while no
    /// State is set.
    /// </summary>
    private State DefaultState(Player player)
    {
        UpdateRotation();

        PlayerInfo.Data data = PlayerInfo.GetPlayer(player);

        cameraForward = data.cameraController.transform.forward;

        // Takes the camera's backward direction flat on the ground and turns it by the sway times
        // 90°. A sway of 0.75 puts the cursor 67.5° to one side of straight behind the player.
        Vector3 direction = (Quaternion.AngleAxis(currentRotation * 90f, Vector3.up) * Vector3.ProjectOnPlane(-cameraForward, Vector3.up)).normalized;

        return new State(new OffsetTransform(player.transform.position + direction * playerDistance + Vector3.up * playerHeight), 0, defaultFollowSpeed, defaultFollowSpeedExponent);
    }

    /// <summary>
    /// A lower priority is ignored. At equal priority, the current State is kept when its target is
    /// as close to the player as the new one or closer, so ties keep the existing State.
    /// </summary>
    public void Target(Player player, State state)
    {
        if (this.state != null)
        {
            if (state.priority < this.state.priority) return;
            if (state.priority == this.state.priority && Vector3.Distance(player.transform.position, this.state.target.position) <= Vector3.Distance(player.transform.position, state.target.position)) return;
        }
        this.state = state;
        speech.RefreshKey(state.textKey);
    }

    /// <summary>
    /// Runs goalCall once and nulls it. When next is null the State stays active and keeps reaching
    /// its goal every tick, and the callback must not fire again.
    /// </summary>
    private void NextTarget()
    {
        if (state.goalCall != null)
        {
            state.goalCall();
            state.goalCall = null;
        }

        // With no follow-up, the cursor stays parked on this State until Untarget or a Target call
        // of equal or higher priority replaces it.
        if (state.next == null) return;

        State next = state.next;
        state = next;
        speech.RefreshKey(state.textKey);
    }

    public void Untarget()
    {
        state = null;
        speech.RefreshKey(null);
    }

    private void Awake()
    {
        speech = GetComponent<Speech>();
        _myTransform = transform;
    }

    public void SetMoving(bool moving)
    {
        if (trail) trail.SetActive(moving);
    }

    private void Update()
    {
        // focusEndTime starts at 0, so the first Update toggles focusPlayer to true and looks at
        // the player first.
        if (Time.time >= focusEndTime)
        {
            Utilities.Toggle(ref focusPlayer);
            float minTime, maxTime;
            if (focusPlayer)
            {
                lookTransform = player.transform;
                minTime = focusPlayerMinTime;
                maxTime = focusPlayerMaxTime;
            }
            else
            {
                PlayerCameraController playerCamera = PlayerInfo.GetPlayer(player).cameraController;
                lookTransform = playerCamera.transform;
                minTime = focusCameraMinTime;
                maxTime = focusCameraMaxTime;
            }
            // The duration is the square of a uniform value between the square roots of the
            // limits, which favours shorter times. With limits 1 and 4 the range is still 1 to 4
            // s, but the median is 2.25 s rather than 2.5 s.
            float time = Random.Range(Mathf.Sqrt(minTime), Mathf.Sqrt(maxTime));
            focusEndTime = Time.time + time * time;
        }

        Vector3 lookDirection = lookTransform.position - _myTransform.position;
        // Multiplies the part of the gaze that lies along the camera's forward direction by
        // avoidFlatAngles. With 4, a gaze with equal sideways and depth parts turns to about 76°
        // from sideways.
        lookDirection += Vector3.Project(lookDirection, cameraForward) * (avoidFlatAngles - 1f);

        Utilities.LookDirection(looker, lookDirection.normalized, _myTransform.up, maxLookSpeed * Time.deltaTime);
    }

    public void RefreshPlayer(Player player)
    {
        this.player = player;
    }

    public void FixedUpdate()
    {
        State currentState = state != null ? state : DefaultState(player);

        // The rotation axis drifts toward a new random direction each tick, and the offset spins
        // around it at rotationSpeed turns per second, so 0.25 gives 90° per second, which makes
        // the cursor wobble around its target.
        randomAxis = Vector3.Lerp(randomAxis, Random.onUnitSphere, Utilities.HalfTimeFactor(randomness, Time.fixedDeltaTime)).normalized;
        randomOffset = (Quaternion.AngleAxis(rotationSpeed * 360f * Time.fixedDeltaTime, randomAxis) * randomOffset).normalized;

        _myTransform.up = player.up;
        Vector3 targetPosition = currentState.target.position + randomOffset * offset;
        Vector3 goalDirection = targetPosition - _myTransform.position;
        atGoal = false;

        float speed = currentState.Speed(goalDirection.magnitude);
        // The cursor snaps to the target only when it is closer than one step. With exponent 1 the
        // step is distance·speed·dt, so it only snaps if speed·dt exceeds 1, and otherwise it
        // closes in gradually.
        if (goalDirection.magnitude < speed * Time.fixedDeltaTime)
        {
            _myTransform.position = targetPosition;
            atGoal = true;
        }
        else _myTransform.position += goalDirection.normalized * Time.fixedDeltaTime * speed;

        // Only a stored State advances. The generated default State has no chain.
        if (state != null && atGoal)
            NextTarget();
    }

    /// <summary>
    /// Sends the cursor to an offset on a transform at a constant 10 units per second, then waits
    /// frame by frame. atGoal is set by FixedUpdate for whatever State is current, so the wait ends
    /// when that State arrives, even if Target rejected this one.
    /// </summary>
    public System.Collections.IEnumerator TargetingIdle(Player player, Transform transform, Vector3 offset)
    {
        Target(player, new State(new OffsetTransform(transform, offset), 1, 10f));
        atGoal = false;
        while (!atGoal)
        {
            yield return null;
        }
    }
}
