// Stand-in for UnityEngine's Physics (plain, no solver: bounds queries, push-out along the axis of least overlap, trigger/collision messages): written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Each Simulate step integrates the live bodies, collects every live collider's world box,
    /// runs up to four push-apart passes, then compares the pairs touching now with the last step's
    /// to send Enter, Stay and Exit messages; unlike Unity, a contact changes only velocity along
    /// the push axis, so contacts give no friction and no spin.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private const float contactOffset = 0.01f;
        private const float overlapSlop = 1e-5f;
        private const int resolvePasses = 4;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly ConditionalWeakTable<Collider, HashSet<Collider>> ignoredPairs = new ConditionalWeakTable<Collider, HashSet<Collider>>();
        private static readonly int[] ignoredLayers = new int[32];
        private static Dictionary<Pair, Touch> touching = new Dictionary<Pair, Touch>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static void Register(Collider collider)
        {
            colliders.Add(collider);
        }

        internal static void Register(Rigidbody body)
        {
            bodies.Add(body);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
            {
                return;
            }
            SetIgnored(collider1, collider2, ignore);
            SetIgnored(collider2, collider1, ignore);
        }

        private static void SetIgnored(Collider a, Collider b, bool ignore)
        {
            if (ignore)
            {
                ignoredPairs.GetValue(a, _ => new HashSet<Collider>(ReferenceEqualityComparer.Instance)).Add(b);
            }
            else if (ignoredPairs.TryGetValue(a, out HashSet<Collider> set))
            {
                set.Remove(b);
            }
        }

        internal static bool AreIgnored(Collider a, Collider b)
        {
            return ignoredPairs.TryGetValue(a, out HashSet<Collider> set) && set.Contains(b);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                throw new ArgumentException("layer numbers must be between 0 and 31");
            }
            // Nothing writes this table, as the stub has no IgnoreLayerCollision, so every valid
            // pair reads false; Unity returns what the layer collision matrix or
            // IgnoreLayerCollision set.
            return (ignoredLayers[layer1] & (1 << layer2)) != 0;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            return a.IgnoresCollisionWith(b) || (ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0;
        }

        // Queries

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, out _);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, 0f, ray.direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            if (!PrepareCast(ref direction, ref maxDistance))
            {
                return hits.ToArray();
            }
            foreach (Collider c in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (CastAgainst(c, origin, 0f, direction, maxDistance, false, out RaycastHit hit))
                {
                    hits.Add(hit);
                }
            }
            // Hits come back nearest first here; Unity gives no guaranteed order for RaycastAll or
            // SphereCastAll.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            if (!PrepareCast(ref direction, ref maxDistance))
            {
                return hits.ToArray();
            }
            foreach (Collider c in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (CastAgainst(c, origin, Math.Max(radius, 0f), direction, maxDistance, true, out RaycastHit hit))
                {
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, Math.Max(radius, 0f), direction, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            float r2 = radius * radius;
            foreach (Collider c in QueryColliders(layerMask, queryTriggerInteraction))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                Vector3 closest = Vector3.Min(Vector3.Max(position, min), max);
                if ((closest - position).sqrMagnitude <= r2)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static bool Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (!PrepareCast(ref direction, ref maxDistance))
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in QueryColliders(layerMask, queryTriggerInteraction))
            {
                if (CastAgainst(c, origin, radius, direction, maxDistance, false, out RaycastHit hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static bool PrepareCast(ref Vector3 direction, ref float maxDistance)
        {
            float length = direction.magnitude;
            if (length < 1e-12f || maxDistance < 0f || float.IsNaN(maxDistance))
            {
                return false;
            }
            direction /= length;
            return true;
        }

        private static IEnumerable<Collider> QueryColliders(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // UseGlobal always hits triggers here; in Unity it follows Physics.queriesHitTriggers,
            // which is true by default.
            bool hitTriggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.isTrigger && !hitTriggers)
                {
                    continue;
                }
                yield return c;
            }
        }

        // Slab test of the ray against the collider's bounds grown by the cast radius. A cast that starts inside finds nothing,
        // except that the "All" sphere cast reports a starting overlap at distance 0 with a zero point, as Unity does.
        private static bool CastAgainst(Collider c, Vector3 origin, float radius, Vector3 direction, float maxDistance,
            bool reportStartOverlap, out RaycastHit hit)
        {
            hit = default;
            c.GetWorldBox(out Vector3 boxMin, out Vector3 boxMax);
            var grow = new Vector3(radius, radius, radius);
            Vector3 min = boxMin - grow;
            Vector3 max = boxMax + grow;

            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i];
                float d = direction[i];
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < min[i] || o > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o) / d;
                float t2 = (max[i] - o) / d;
                float near = Math.Min(t1, t2);
                float far = Math.Max(t1, t2);
                if (near > tEnter)
                {
                    tEnter = near;
                    enterAxis = i;
                    enterSign = d > 0f ? -1f : 1f;
                }
                tExit = Math.Min(tExit, far);
            }
            if (reportStartOverlap && radius > 0f && (enterAxis < 0 || tEnter < 0f))
            {
                Vector3 closest = Vector3.Min(Vector3.Max(origin, boxMin), boxMax);
                if ((closest - origin).sqrMagnitude <= radius * radius)
                {
                    hit.point = Vector3.zero;
                    hit.normal = -direction;
                    hit.distance = 0f;
                    hit.collider = c;
                    hit.triangleIndex = -1;
                    return true;
                }
            }
            if (enterAxis < 0 || tEnter < 0f || tEnter > tExit || tEnter > maxDistance)
            {
                return false;
            }

            var normal = Vector3.zero;
            normal[enterAxis] = enterSign;
            Vector3 at = origin + direction * tEnter;
            Vector3 point = radius > 0f ? Vector3.Min(Vector3.Max(at, boxMin), boxMax) : at;
            hit.point = point;
            hit.normal = normal;
            hit.distance = tEnter;
            hit.collider = c;
            // A MeshCollider hit also gets -1 here, where Unity reports the index of the triangle
            // that was hit.
            hit.triangleIndex = -1;
            // For a MeshCollider this is the hit's 0 to 1 position across the face of its bounds
            // box, not a UV read from the mesh as in Unity; other colliders get zero, as in Unity.
            hit.textureCoord = c is MeshCollider ? FaceCoord(point, enterAxis, boxMin, boxMax) : Vector2.zero;
            return true;
        }

        private static Vector2 FaceCoord(Vector3 point, int axis, Vector3 min, Vector3 max)
        {
            int u = axis == 0 ? 2 : 0;
            int v = axis == 1 ? 2 : 1;
            float su = max[u] - min[u];
            float sv = max[v] - min[v];
            return new Vector2(su > 0f ? (point[u] - min[u]) / su : 0f, sv > 0f ? (point[v] - min[v]) / sv : 0f);
        }

        private static List<Collider> LiveColliders()
        {
            var live = new List<Collider>(colliders.Count);
            for (int i = colliders.Count - 1; i >= 0; i--)
            {
                Collider c = colliders[i];
                if (c == null)
                {
                    colliders.RemoveAt(i);
                }
            }
            foreach (Collider c in colliders)
            {
                if (c.isLive)
                {
                    live.Add(c);
                }
            }
            return live;
        }

        // The fixed step

        public static void Simulate(float step)
        {
            if (step <= 0f)
            {
                return;
            }
            bodies.RemoveAll(b => b == null);
            foreach (Rigidbody body in bodies.ToArray())
            {
                if (body != null && body.isLive)
                {
                    body.Integrate(step);
                }
            }

            var entries = new List<Entry>();
            var byBody = new Dictionary<Rigidbody, List<Entry>>(ReferenceEqualityComparer.Instance);
            foreach (Collider c in LiveColliders())
            {
                var e = new Entry(c, c.attachedRigidbody);
                entries.Add(e);
                if (e.body != null)
                {
                    if (!byBody.TryGetValue(e.body, out List<Entry> list))
                    {
                        list = new List<Entry>();
                        byBody.Add(e.body, list);
                    }
                    list.Add(e);
                }
                if (c is WheelCollider wheel)
                {
                    wheel.Roll(step);
                }
            }

            var impacts = new Dictionary<Pair, Touch>();
            Resolve(entries, byBody, impacts);
            SendMessages(entries, impacts);
        }

        private static void Resolve(List<Entry> entries, Dictionary<Rigidbody, List<Entry>> byBody, Dictionary<Pair, Touch> impacts)
        {
            for (int pass = 0; pass < resolvePasses; pass++)
            {
                bool moved = false;
                foreach (Entry a in entries)
                {
                    if (!a.isDynamic || a.collider.isTrigger)
                    {
                        continue;
                    }
                    foreach (Entry b in entries)
                    {
                        if (ReferenceEquals(a, b) || b.collider.isTrigger || ReferenceEquals(a.body, b.body)
                            || Ignored(a.collider, b.collider))
                        {
                            continue;
                        }
                        if (PushApart(a, b, byBody, impacts))
                        {
                            moved = true;
                        }
                    }
                }
                if (!moved)
                {
                    break;
                }
            }
        }

        private static bool PushApart(Entry a, Entry b, Dictionary<Rigidbody, List<Entry>> byBody, Dictionary<Pair, Touch> impacts)
        {
            bool otherDynamic = b.isDynamic;
            int axis = -1;
            float depth = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (overlap <= overlapSlop)
                {
                    return false;
                }
                bool frozen = a.body.IsPositionFrozen(i) && (!otherDynamic || b.body.IsPositionFrozen(i));
                if (!frozen && overlap < depth)
                {
                    depth = overlap;
                    axis = i;
                }
            }
            if (axis < 0)
            {
                return false;
            }

            float centerA = (a.min[axis] + a.max[axis]) * 0.5f;
            float centerB = (b.min[axis] + b.max[axis]) * 0.5f;
            float sign = centerA >= centerB ? 1f : -1f;
            var normal = Vector3.zero;
            normal[axis] = sign;

            Vector3 va = a.body.velocity;
            Vector3 vb = b.body != null ? b.body.velocity : Vector3.zero;
            var key = new Pair(a.collider, b.collider);
            if (!impacts.ContainsKey(key))
            {
                impacts.Add(key, new Touch(a.collider, OverlapCenter(a, b), normal, vb - va));
            }

            float bounce = PhysicMaterial.CombineBounce(a.collider.material, b.collider.material);
            float vaN = va[axis];
            float vbN = vb[axis];
            bool approaching = (vaN - vbN) * sign < 0f;
            if (otherDynamic)
            {
                bool aFree = !a.body.IsPositionFrozen(axis);
                bool bFree = !b.body.IsPositionFrozen(axis);
                float shareA = aFree && bFree ? 0.5f : (aFree ? 1f : 0f);
                Move(a.body, normal * (depth * shareA), byBody);
                Move(b.body, normal * (-depth * (1f - shareA)), byBody);
                if (approaching)
                {
                    float ma = a.body.mass;
                    float mb = b.body.mass;
                    float momentum = ma * vaN + mb * vbN;
                    va[axis] = (momentum + mb * bounce * (vbN - vaN)) / (ma + mb);
                    vb[axis] = (momentum + ma * bounce * (vaN - vbN)) / (ma + mb);
                    a.body.velocity = va;
                    b.body.velocity = vb;
                }
            }
            else
            {
                Move(a.body, normal * depth, byBody);
                if (approaching)
                {
                    va[axis] = vbN - bounce * (vaN - vbN);
                    a.body.velocity = va;
                }
            }
            return true;
        }

        private static void Move(Rigidbody body, Vector3 delta, Dictionary<Rigidbody, List<Entry>> byBody)
        {
            if (delta.x == 0f && delta.y == 0f && delta.z == 0f)
            {
                return;
            }
            Transform t = body.transform;
            t.position = t.position + delta;
            foreach (Entry e in byBody[body])
            {
                e.Refresh();
            }
        }

        private static Vector3 OverlapCenter(Entry a, Entry b)
        {
            Vector3 lo = Vector3.Max(a.min, b.min);
            Vector3 hi = Vector3.Min(a.max, b.max);
            return (lo + hi) * 0.5f;
        }

        // Trigger and collision messages, as bounds start, keep or stop touching.

        private static void SendMessages(List<Entry> entries, Dictionary<Pair, Touch> impacts)
        {
            var now = new Dictionary<Pair, Touch>();
            var sorted = new List<Entry>(entries);
            sorted.Sort((p, q) => p.min.x.CompareTo(q.min.x));
            for (int i = 0; i < sorted.Count; i++)
            {
                Entry a = sorted[i];
                for (int j = i + 1; j < sorted.Count; j++)
                {
                    Entry b = sorted[j];
                    if (b.min.x > a.max.x + contactOffset)
                    {
                        break;
                    }
                    if (!Interacts(a, b) || !Touching(a, b))
                    {
                        continue;
                    }
                    var key = new Pair(a.collider, b.collider);
                    if (!impacts.TryGetValue(key, out Touch touch))
                    {
                        touch = ContactOf(a, b);
                    }
                    now[key] = touch;
                }
            }

            Dictionary<Pair, Touch> before = touching;
            touching = now;

            var triggerEvents = new List<(string, Pair, Touch)>();
            var collisionEvents = new List<(string, Pair, Touch)>();
            foreach (KeyValuePair<Pair, Touch> kv in now)
            {
                bool stay = before.ContainsKey(kv.Key);
                bool trigger = kv.Key.a.isTrigger || kv.Key.b.isTrigger;
                (trigger ? triggerEvents : collisionEvents).Add((trigger ? (stay ? "OnTriggerStay" : "OnTriggerEnter") : (stay ? "OnCollisionStay" : "OnCollisionEnter"), kv.Key, kv.Value));
            }
            foreach (KeyValuePair<Pair, Touch> kv in before)
            {
                if (now.ContainsKey(kv.Key))
                {
                    continue;
                }
                bool trigger = kv.Key.a.isTrigger || kv.Key.b.isTrigger;
                if (trigger)
                {
                    if (kv.Key.a.isLive && kv.Key.b.isLive)
                    {
                        triggerEvents.Add(("OnTriggerExit", kv.Key, kv.Value));
                    }
                }
                else
                {
                    collisionEvents.Add(("OnCollisionExit", kv.Key, kv.Value));
                }
            }

            foreach ((string message, Pair pair, Touch touch) in triggerEvents)
            {
                SendTrigger(message, pair.a, pair.b);
                SendTrigger(message, pair.b, pair.a);
            }
            foreach ((string message, Pair pair, Touch touch) in collisionEvents)
            {
                SendCollision(message, pair.a, pair.b, touch);
                SendCollision(message, pair.b, pair.a, touch);
            }
        }

        private static bool Interacts(Entry a, Entry b)
        {
            if (a.body != null && ReferenceEquals(a.body, b.body))
            {
                return false;
            }
            if (Ignored(a.collider, b.collider))
            {
                return false;
            }
            if (a.collider.isTrigger || b.collider.isTrigger)
            {
                return a.body != null || b.body != null;
            }
            return a.isDynamic || b.isDynamic;
        }

        private static bool Touching(Entry a, Entry b)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.min[i] > b.max[i] + contactOffset || b.min[i] > a.max[i] + contactOffset)
                {
                    return false;
                }
            }
            return true;
        }

        private static Touch ContactOf(Entry a, Entry b)
        {
            int axis = 0;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (overlap < least)
                {
                    least = overlap;
                    axis = i;
                }
            }
            var normal = Vector3.zero;
            normal[axis] = (a.min[axis] + a.max[axis]) >= (b.min[axis] + b.max[axis]) ? 1f : -1f;
            Vector3 va = a.body != null ? a.body.velocity : Vector3.zero;
            Vector3 vb = b.body != null ? b.body.velocity : Vector3.zero;
            return new Touch(a.collider, OverlapCenter(a, b), normal, vb - va);
        }

        private static void SendTrigger(string message, Collider self, Collider other)
        {
            if (self == null || other == null)
            {
                return;
            }
            GameObject own = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            Send(own, message, other);
            if (body != null && !ReferenceEquals(body.gameObject, own))
            {
                Send(body.gameObject, message, other);
            }
        }

        private static void SendCollision(string message, Collider self, Collider other, Touch touch)
        {
            if (self == null || other == null)
            {
                return;
            }
            bool forward = ReferenceEquals(self, touch.first);
            Vector3 normal = forward ? touch.normal : -touch.normal;
            Vector3 relative = forward ? touch.relativeVelocity : -touch.relativeVelocity;
            // Each collision carries one contact, at the center of the two boxes' overlap, where
            // Unity reports points on the colliders' surfaces.
            var contact = new ContactPoint(touch.point, normal, self, other);
            var collision = new Collision(other, other.attachedRigidbody, relative, new[] { contact });
            GameObject own = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            Send(own, message, collision);
            if (body != null && !ReferenceEquals(body.gameObject, own))
            {
                Send(body.gameObject, message, collision);
            }
        }

        private static void Send(GameObject target, string message, object argument)
        {
            if (target != null && target.activeInHierarchy)
            {
                target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        private sealed class Entry
        {
            public readonly Collider collider;
            public readonly Rigidbody body;
            public readonly bool isDynamic;
            public Vector3 min;
            public Vector3 max;

            public Entry(Collider collider, Rigidbody body)
            {
                this.collider = collider;
                this.body = body;
                isDynamic = body != null && !body.isKinematic && body.isLive;
                Refresh();
            }

            public void Refresh()
            {
                collider.GetWorldBox(out min, out max);
            }
        }

        private readonly struct Touch
        {
            public readonly Collider first;
            public readonly Vector3 point;
            public readonly Vector3 normal;
            public readonly Vector3 relativeVelocity;

            public Touch(Collider first, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
            {
                this.first = first;
                this.point = point;
                this.normal = normal;
                this.relativeVelocity = relativeVelocity;
            }
        }

        private readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider a;
            public readonly Collider b;

            public Pair(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                    || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair other && Equals(other);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }
    }
}
