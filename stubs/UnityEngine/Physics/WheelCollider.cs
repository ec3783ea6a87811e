// Stand-in for UnityEngine's WheelCollider (a sphere of the default radius that rolls with its rigidbody's speed): written from the callers in src/.
namespace UnityEngine
{
    public class WheelCollider : Collider
    {
        private const float wheelRadius = 0.5f;
        private float rollDegrees;

        /// <summary>
        /// The pose holds no suspension travel or steer angle, unlike Unity's, which includes both.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.AngleAxis(rollDegrees, Vector3.right);
        }

        internal void Roll(float step)
        {
            Rigidbody body = attachedRigidbody;
            if (body == null)
            {
                return;
            }
            float speed = Vector3.Dot(body.velocity, transform.forward);
            float r = wheelRadius * MaxScale();
            if (r <= 0f)
            {
                return;
            }
            rollDegrees = (rollDegrees + speed * step / r * Mathf.Rad2Deg) % 360f;
        }

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.position;
            float r = wheelRadius * MaxScale();
            var e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }
}
