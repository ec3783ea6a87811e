// Stand-in for UnityEngine's Rigidbody (plain physics, no solver; Physics.Simulate moves it): written from the callers in src/.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal const float maxAngularVelocity = 7f;

        private static readonly ConditionalWeakTable<Rigidbody, Motion> motions = new ConditionalWeakTable<Rigidbody, Motion>();

        private float bodyMass = 1f;

        public Vector3 velocity
        {
            get => motion.velocity;
            set => motion.velocity = value;
        }

        public Vector3 angularVelocity
        {
            get => motion.angularVelocity;
            set => motion.angularVelocity = value;
        }

        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public float mass
        {
            get => bodyMass;
            set => bodyMass = System.Math.Max(value, 1e-7f);
        }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value
                ? constraints | RigidbodyConstraints.FreezeRotation
                : constraints & ~RigidbodyConstraints.FreezeRotation;
        }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public Rigidbody()
        {
            Physics.Register(this);
        }

        // Motion state lives outside the component's fields, so that Instantiate (which copies fields) starts a copy at rest.
        private Motion motion => motions.GetValue(this, _ => new Motion());

        internal bool isLive => gameObject != null && gameObject.activeInHierarchy;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    motion.pendingAcceleration += force / bodyMass;
                    break;
                case ForceMode.Acceleration:
                    motion.pendingAcceleration += force;
                    break;
                case ForceMode.Impulse:
                    velocity = Constrain(velocity + force / bodyMass, RigidbodyConstraints.FreezePositionX);
                    break;
                case ForceMode.VelocityChange:
                    velocity = Constrain(velocity + force, RigidbodyConstraints.FreezePositionX);
                    break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    // Torque under ForceMode.Force is divided by the mass here, unlike Unity,
                    // which scales it by the body's inertia tensor, so bodies of other shapes and
                    // sizes spin at rates Unity would not give them.
                    motion.pendingAngularAcceleration += torque / bodyMass;
                    break;
                case ForceMode.Acceleration:
                    motion.pendingAngularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    // Impulse torque is likewise divided by the mass, not by the inertia tensor as
                    // in Unity.
                    angularVelocity = ClampAngular(Constrain(angularVelocity + torque / bodyMass, RigidbodyConstraints.FreezeRotationX));
                    break;
                case ForceMode.VelocityChange:
                    angularVelocity = ClampAngular(Constrain(angularVelocity + torque, RigidbodyConstraints.FreezeRotationX));
                    break;
            }
        }

        public void MovePosition(Vector3 position)
        {
            motion.pendingPosition = position;
            motion.hasPendingPosition = true;
        }

        public void MoveRotation(Quaternion rot)
        {
            motion.pendingRotation = rot;
            motion.hasPendingRotation = true;
        }

        /// <summary>
        /// No drag or angular drag is applied here, unlike Unity, where a new body has an angular
        /// drag of 0.05 that slowly damps its spin.
        /// </summary>
        internal void Integrate(float step)
        {
            Transform t = transform;
            if (motion.hasPendingPosition)
            {
                t.position = motion.pendingPosition;
                motion.hasPendingPosition = false;
            }
            if (motion.hasPendingRotation)
            {
                t.rotation = motion.pendingRotation;
                motion.hasPendingRotation = false;
            }
            if (isKinematic)
            {
                motion.pendingAcceleration = Vector3.zero;
                motion.pendingAngularAcceleration = Vector3.zero;
                return;
            }

            Vector3 acceleration = motion.pendingAcceleration;
            if (useGravity)
            {
                acceleration += Physics.gravity;
            }
            velocity = Constrain(velocity + acceleration * step, RigidbodyConstraints.FreezePositionX);
            angularVelocity = ClampAngular(Constrain(angularVelocity + motion.pendingAngularAcceleration * step, RigidbodyConstraints.FreezeRotationX));
            motion.pendingAcceleration = Vector3.zero;
            motion.pendingAngularAcceleration = Vector3.zero;

            Vector3 v = velocity;
            if (v.x != 0f || v.y != 0f || v.z != 0f)
            {
                t.position = t.position + v * step;
            }
            Vector3 w = angularVelocity;
            float speed = w.magnitude;
            if (speed > 0f)
            {
                t.rotation = Quaternion.AngleAxis(speed * step * Mathf.Rad2Deg, w / speed) * t.rotation;
            }
        }

        internal bool IsPositionFrozen(int axis)
        {
            return (constraints & (RigidbodyConstraints)((int)RigidbodyConstraints.FreezePositionX << axis)) != 0;
        }

        private Vector3 Constrain(Vector3 v, RigidbodyConstraints firstAxisFlag)
        {
            for (int i = 0; i < 3; i++)
            {
                if ((constraints & (RigidbodyConstraints)((int)firstAxisFlag << i)) != 0)
                {
                    v[i] = 0f;
                }
            }
            return v;
        }

        private sealed class Motion
        {
            public Vector3 velocity;
            public Vector3 angularVelocity;
            public Vector3 pendingAcceleration;
            public Vector3 pendingAngularAcceleration;
            public bool hasPendingPosition;
            public Vector3 pendingPosition;
            public bool hasPendingRotation;
            public Quaternion pendingRotation;
        }

        private static Vector3 ClampAngular(Vector3 w)
        {
            float m = w.magnitude;
            return m > maxAngularVelocity ? w * (maxAngularVelocity / m) : w;
        }
    }
}
