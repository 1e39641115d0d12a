// Stand-in for UnityEngine's physics, plain: bounds of sphere, box, capsule and character
// controller colliders, trigger and collision messages on overlap, rigidbodies that move by their
// velocity (no gravity, no collision response) and raycasts against the bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeAll = 126
    }

    public enum RigidbodyInterpolation { None, Interpolate }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 p)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }

        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        public void Encapsulate(Vector3 p)
        {
            Vector3 lo = Vector3.Min(min, p);
            Vector3 hi = Vector3.Max(max, p);
            center = (lo + hi) * 0.5f;
            extents = (hi - lo) * 0.5f;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        /// <summary>
        /// Nothing in this stub reads useGravity, so a body never falls, unlike Unity, which
        /// applies gravity to a non-kinematic body when this is true.
        /// </summary>
        public bool useGravity = true;
        public bool isKinematic;
        public float maxAngularVelocity = 7f;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        private Vector3 pendingAngularAcceleration;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Torque is divided by mass here, unlike Unity, which turns torque into angular change
        /// through the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { pendingAngularAcceleration += Scale(torque, mode); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }

        /// <summary>What the force adds to a velocity: per second for Force and Acceleration, at once otherwise.</summary>
        private Vector3 Scale(Vector3 v, ForceMode mode)
        {
            bool perSecond = mode == ForceMode.Force || mode == ForceMode.Acceleration;
            bool byMass = mode == ForceMode.Force || mode == ForceMode.Impulse;
            return v * (perSecond ? Time.fixedDeltaTime : 1f) / (byMass ? Mathf.Max(mass, 1e-6f) : 1f);
        }

        internal void Step(float dt)
        {
            // Torque added to a kinematic body still reaches angularVelocity in this stub, unlike
            // Unity, where forces and torques have no effect on a kinematic body.
            angularVelocity += pendingAngularAcceleration;
            pendingAngularAcceleration = Vector3.zero;
            if (isKinematic) return;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            velocity = Mask(velocity, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            angularVelocity = Mask(angularVelocity, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            transform.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
        }

        private Vector3 Mask(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
        {
            return new Vector3((constraints & x) != 0 ? 0f : v.x, (constraints & y) != 0 ? 0f : v.y, (constraints & z) != 0 ? 0f : v.z);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return BoxAround(Vector3.zero, Vector3.one); } }

        internal virtual bool IsSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }

        protected Bounds BoxAround(Vector3 localCenter, Vector3 localSize)
        {
            var b = new Bounds(transform.TransformPoint(localCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(transform.TransformPoint(localCenter + Vector3.Scale(corner, localSize)));
            }
            return b;
        }

        protected float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c;
            float r;
            if (IsSphere(out c, out r))
            {
                Vector3 d = position - c;
                return d.magnitude <= r ? position : c + d.normalized * r;
            }
            // Colliders other than spheres answer with the nearest point on their world box, so a
            // capsule's corners count as surface here, unlike Unity, which uses the capsule's own
            // shape.
            return bounds.ClosestPoint(position);
        }

        internal bool Contains(Vector3 p)
        {
            Vector3 c;
            float r;
            return IsSphere(out c, out r) ? (p - c).magnitude < r : bounds.Contains(p);
        }

        /// <summary>Distance along the ray to the collider, or -1; a ray that starts inside does not hit.</summary>
        internal float RayDistance(Vector3 origin, Vector3 dir)
        {
            if (Contains(origin)) return -1f;
            Vector3 c;
            float r;
            if (IsSphere(out c, out r))
            {
                Vector3 oc = origin - c;
                float b = Vector3.Dot(oc, dir);
                float disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0f) return -1f;
                float t = -b - Mathf.Sqrt(disc);
                return t >= 0f ? t : -1f;
            }
            Bounds bb = bounds;
            float tmin = 0f, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < bb.min[i] || origin[i] > bb.max[i]) return -1f;
                    continue;
                }
                float t1 = (bb.min[i] - origin[i]) / dir[i];
                float t2 = (bb.max[i] - origin[i]) / dir[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                if (tmin > tmax) return -1f;
            }
            return tmin;
        }

        internal Vector3 Velocity()
        {
            var cc = this as CharacterController;
            if (cc != null) return cc.velocity;
            Rigidbody rb = attachedRigidbody;
            return rb != null ? rb.velocity : Vector3.zero;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return BoxAround(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public override Bounds bounds { get { float r = radius * MaxScale(); return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * r); } }

        internal override bool IsSphere(out Vector3 c, out float r)
        {
            c = transform.TransformPoint(center);
            r = radius * MaxScale();
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * 2f * radius;
                size[direction] = Mathf.Max(height, 2f * radius);
                return BoxAround(center, size);
            }
        }
    }

    public enum CollisionFlags { Below = 4 }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;
        private Vector3 currentVelocity;

        public Vector3 velocity { get { return currentVelocity; } }

        public override Bounds bounds { get { return BoxAround(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); } }

        /// <summary>Moves by the motion (nothing blocks it) and sets velocity to the motion per second.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            currentVelocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            // Below is reported on every move in this stub, unlike Unity, which sets the flags
            // from what the controller actually touched.
            return CollisionFlags.Below;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly Dictionary<long, bool> touching = new Dictionary<long, bool>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in LiveColliders())
            {
                // Triggers are always skipped here, unlike Unity, where raycasts hit triggers by
                // default because Physics.queriesHitTriggers starts true.
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d = c.RayDistance(origin, dir);
                if (d < 0f || d > best) continue;
                best = d;
                found = true;
                hitInfo.collider = c;
                hitInfo.distance = d;
                hitInfo.point = origin + dir * d;
            }
            return found;
        }

        private static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Host.SceneObjects())
            {
                if (go.activeInHierarchy) list.AddRange(go.GetComponents<Collider>());
            }
            return list;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Rigidbody rb in go.GetComponents<Rigidbody>()) rb.Step(dt);
            }

            List<Collider> colliders = LiveColliders();
            int n = colliders.Count;
            var boxes = new Bounds[n];
            var spheres = new bool[n];
            var centers = new Vector3[n];
            var radii = new float[n];
            var bodies = new Rigidbody[n];
            var now = new Dictionary<long, bool>();
            var byId = new Dictionary<int, Collider>();
            for (int i = 0; i < n; i++)
            {
                Collider c = colliders[i];
                byId[c.GetInstanceID()] = c;
                boxes[i] = c.bounds;
                spheres[i] = c.IsSphere(out centers[i], out radii[i]);
                bodies[i] = c.attachedRigidbody;
            }
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // A pair needs a rigidbody, not the same one; a collision needs one that isn't kinematic.
                    if (bodies[i] == bodies[j]) continue;
                    if (!trigger && !Dynamic(bodies[i]) && !Dynamic(bodies[j])) continue;
                    bool overlap;
                    if (spheres[i] && spheres[j]) overlap = (centers[i] - centers[j]).magnitude <= radii[i] + radii[j];
                    else if (spheres[i]) overlap = (boxes[j].ClosestPoint(centers[i]) - centers[i]).magnitude <= radii[i];
                    else if (spheres[j]) overlap = (boxes[i].ClosestPoint(centers[j]) - centers[j]).magnitude <= radii[j];
                    else overlap = boxes[i].Intersects(boxes[j]);
                    if (!overlap) continue;
                    long key = Key(a, b);
                    now[key] = trigger;
                    if (!touching.ContainsKey(key)) Notify(a, b, trigger, true);
                }
            }
            foreach (var e in touching)
            {
                if (now.ContainsKey(e.Key)) continue;
                Collider a, b;
                if (byId.TryGetValue((int)(e.Key >> 32), out a) && byId.TryGetValue((int)(e.Key & 0xffffffff), out b)) Notify(a, b, e.Value, false);
            }
            touching.Clear();
            foreach (var e in now) touching[e.Key] = e.Value;
        }

        internal static void ResetContacts() { touching.Clear(); }

        private static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        private static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        /// <summary>
        /// Only Enter and Exit messages are sent in this stub, unlike Unity, which also sends
        /// OnTriggerStay and OnCollisionStay on each physics step while a pair keeps touching.
        /// </summary>
        private static void Notify(Collider a, Collider b, bool trigger, bool enter)
        {
            if (trigger)
            {
                string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
                SendBoth(a, message, b);
                SendBoth(b, message, a);
                return;
            }
            string msg = enter ? "OnCollisionEnter" : "OnCollisionExit";
            SendBoth(a, msg, MakeCollision(a, b));
            SendBoth(b, msg, MakeCollision(b, a));
        }

        private static Collision MakeCollision(Collider self, Collider other)
        {
            Vector3 point = other.ClosestPoint(self.bounds.center);
            return new Collision
            {
                collider = other,
                relativeVelocity = other.Velocity() - self.Velocity(),
                contacts = new[] { new ContactPoint { point = point } }
            };
        }

        private static void SendBoth(Collider receiver, string message, object arg)
        {
            Host.SendTo(receiver.gameObject, message, arg);
            Rigidbody rb = receiver.attachedRigidbody;
            if (rb != null && rb.gameObject != receiver.gameObject) Host.SendTo(rb.gameObject, message, arg);
        }
    }
}
