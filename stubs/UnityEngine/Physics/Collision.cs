// Stand-in for UnityEngine's Collision and ContactPoint (what Physics.Simulate reports to OnCollision messages): written from the callers in src/.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    public class Collision
    {
        private readonly ContactPoint[] contactPoints;

        internal Collision(Collider otherCollider, Rigidbody otherBody, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = otherCollider;
            rigidbody = otherBody;
            this.relativeVelocity = relativeVelocity;
            contactPoints = contacts;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public ContactPoint[] contacts => (ContactPoint[])contactPoints.Clone();

        public ContactPoint GetContact(int index)
        {
            return contactPoints[index];
        }
    }
}
