/*
 * Wraps a Rigidbody with friction, swimming and bounds helpers for moving entities. Friction works
 * per physics step: callers add goal velocities and set currentFriction, and EnsureFriction keeps
 * the ApplyingFriction coroutine alive. On each step that coroutine pulls the velocity toward the
 * goals and then clears them. Swim is called every physics step while in water and LeaveWater on
 * exit. Both raise the start and stop swim events through StartSwim and StopSwim.
 */
using System.Collections;
using UnityEngine;
using UltEvents;

[DisallowMultipleComponent]
[RequireComponent(typeof(Rigidbody))]
public sealed class DynamicBody : MonoBehaviour {
    [SerializeField]
    protected Rigidbody rigidbody;
    [SerializeField]
    ObjectFriction frictionStrength = ObjectFriction.one;
    Vector3 goalVelocity;
    Vector3 angularGoalVelocity;

    public Vector3 normal;

    [SerializeField]
    sbyte temporarySwimAbility;
    public sbyte swimAbility;
    [SerializeField]
    float swimDuration;
    float swimStartTime;
    public bool canPress;

    [SerializeField]
    UltEvent startSwimEvent;
    [SerializeField]
    UltEvent stopSwimEvent;

    public Utilities.Call onStartSwimming;
    public Utilities.Call onEndSwimming;

    bool trySwim;
    bool stopFriction;
    bool applyingFriction;

    protected void Awake() {
        if (!rigidbody) rigidbody = GetComponent<Rigidbody>();
        UpdateBound();
	}
    public void AddFrictionalForce(Vector3 velocity) {
        goalVelocity += velocity;
        EnsureFriction();
    }
    public void AddFrictionalTorque(Vector3 velocity) {
        // Goal angular velocity is scaled by 2π, so an input of 1 becomes about 6.28 rad/s.
        angularGoalVelocity += velocity * Mathf.PI * 2;
        EnsureFriction();
    }
    public void EnsureFriction() {
        if (!applyingFriction) StartCoroutine(ApplyingFriction());
        // Any call within a physics step keeps the coroutine running for one more step.
        stopFriction = false;
    }

    // direct Rigidbody access
    public bool useGravity {
        get { return rigidbody.useGravity; }
        set { rigidbody.useGravity = value; }
    }
    public bool isKinematic {
        get { return rigidbody.isKinematic; }
        set { rigidbody.isKinematic = value; }
    }
    public float mass {
        get { return rigidbody.mass; }
        set { rigidbody.mass = value; }
    }
    public RigidbodyConstraints constraints {
        get { return rigidbody.constraints; }
        set { rigidbody.constraints = value; }
    }
    public Vector3 velocity {
        get { return rigidbody.velocity; }
        set { rigidbody.velocity = value; }
    }
    public void Accelerate(Vector3 acc) {
        rigidbody.AddForce(acc, ForceMode.VelocityChange);
    }
    public void Accelerate(Vector3 acc, Rigidbody other) {
        if (other && !other.isKinematic) {
            var thisMass = rigidbody.mass;
            var otherMass = other.mass;
            Accelerate(acc);
            // The other body gets the opposite velocity change scaled by the mass ratio, which
            // conserves momentum: with this body at 1 kg, the other at 4 kg and acc (4,0,0), the
            // other gets (-1,0,0).
            other.AddForce(-acc * (thisMass / otherMass), ForceMode.VelocityChange);
        }
        else {
            Accelerate(acc);
        }
    }
    public Vector3 angularVelocity {
        get { return rigidbody.angularVelocity; }
        set { rigidbody.angularVelocity = value; }
    }
    public void Boost(Vector3 torque) {
        rigidbody.AddTorque(torque, ForceMode.Acceleration);
    }
    public void Move(Vector3 dis) {
        rigidbody.MovePosition(rigidbody.position + dis);
    }
    public void Rotate(Quaternion rotation) {
        rigidbody.MoveRotation(rigidbody.rotation * rotation);
    }

    // grounding information
    public ObjectFriction currentFriction { get; set; }
    public bool grounded { get; set; }
    public bool mightSwim { get; set; } = true;

    public float upperBound { get; private set; }
    public float lowerBound { get; private set; }
    public bool swimming { get; private set; }
    public float oceanUpperBound { get; set; }

    float frictionalForceFactor {
        get {
            return currentFriction.PositionFactor(frictionStrength, Time.fixedDeltaTime);
        }
    }
    float frictionalTorqueFactor {
        get {
            return currentFriction.RotationFactor(frictionStrength, Time.fixedDeltaTime);
        }
    }

    private void Start()
    {
        // Raises the event matching the initial swim state, so listeners start in sync.
        if (swimming) StartSwim();
        else StopSwim();	
    }

	public void Swim(float sinkProportion, sbyte swimDifficulty) {
        // The swim timer restarts on the first call after leaving water, or on any call while
        // grounded; for swimDuration after that, temporarySwimAbility is used instead of
        // swimAbility.
        if (!trySwim || grounded) swimStartTime = Time.fixedTime;
        trySwim = true;
        sbyte effectiveAbility = Time.fixedTime < swimStartTime + swimDuration ? temporarySwimAbility : swimAbility;
        if (mightSwim && effectiveAbility > swimDifficulty) {
            if (sinkProportion <= 0) return;
            // Upward velocity change of twice gravity times sinkProportion: half sunk cancels
            // gravity, and fully sunk with gravity -9.81 adds 19.62 × fixedDeltaTime upward.
            Accelerate(-2 * Physics.gravity.y * sinkProportion * Vector3.up * Time.fixedDeltaTime);
            if (!swimming) {
                swimming = true;
                StartSwim();
            }
        }
        else if (sinkProportion >= 1) {
            // When the body cannot swim and is fully submerged, a Player owner is killed; other
            // bodies are left alone.
            if (GetComponentInParent<Entity>() is Player player) player.Kill();
        }
    }
    public void LeaveWater() {
        swimming = false;
        StopSwim();
        trySwim = false;
    }
    public void UpdateBound() {
        // Only solid colliders attached to this rigidbody count. The first one sets both bounds
        // outright and later ones only widen them; with none, the old bounds remain.
        bool firstCollider = true;
        foreach (Collider c in GetComponentsInChildren<Collider>()) {
            if (!c.isTrigger && c.GetComponentInParent<Rigidbody>() == rigidbody) {
                float u = c.bounds.max.y;
                if (firstCollider || u > upperBound) {
                    upperBound = u;
                }
                float l = c.bounds.min.y;
                if (firstCollider || l < lowerBound) {
                    lowerBound = l;
                }
                firstCollider = false;
            }
        }
	}
    private void StartSwim() {
        startSwimEvent.Invoke();
        if (onStartSwimming != null) onStartSwimming();
    }
    private void StopSwim() {
        stopSwimEvent.Invoke();
        if (onEndSwimming != null) onEndSwimming();
    }

    IEnumerator ApplyingFriction() {
        applyingFriction = true;
        while (true) {
            // Set before each wait; if no caller clears it by the next step, the loop ends and
            // applyingFriction lets a later call restart it.
            stopFriction = true;
            yield return Utilities.yieldFixedUpdate;
            if (stopFriction) break;

            if (currentFriction.position > 0) {
                // Only the velocity difference in the plane perpendicular to normal is corrected,
                // so motion along the normal, such as falling onto a surface, is untouched.
                rigidbody.AddForce((Vector3.ProjectOnPlane(goalVelocity - rigidbody.velocity, normal)
                    * frictionalForceFactor), ForceMode.Acceleration);
            }
            if (currentFriction.rotation > 0) {
                rigidbody.AddTorque(((angularGoalVelocity - rigidbody.angularVelocity)
                    * frictionalTorqueFactor), ForceMode.Acceleration);
            }

            // Goals and friction reset every step, so callers must add them again on each physics
            // step.
            goalVelocity = Vector3.zero;
            angularGoalVelocity = Vector3.zero;
            currentFriction = ObjectFriction.zero;
        }
        applyingFriction = false;
    }
}
