// Stand-in for UnityEngine's ConstantForce: adds its force and torque to the object's Rigidbody every fixed step.
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody))]
    public class ConstantForce : Behaviour
    {
        public Vector3 force;
        public Vector3 torque;

        private void FixedUpdate()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null)
            {
                body.AddForce(force);
                body.AddTorque(torque);
            }
        }
    }
}
