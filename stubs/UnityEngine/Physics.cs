// Stand-in for Unity's physics: box colliders, segment-vs-box Linecast/Raycast (nearest hit, no
// hit on a box the segment starts inside), Rigidbody motion by velocity, trigger enter/exit
// between overlapping colliders where one side has a Rigidbody, and NavMeshAgent straight-line
// motion. No gravity and no collision response: the game needs neither.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        public Collider() { Physics.colliders.Add(this); }

        [SerializeField] bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => enabledFlag && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The world box of the oriented box, as an axis-aligned box.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 h = size * 0.5f, min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = new Vector3(Math.Min(min.x, corner.x), Math.Min(min.y, corner.y), Math.Min(min.z, corner.z));
                    max = new Vector3(Math.Max(max.x, corner.x), Math.Max(max.y, corner.y), Math.Max(max.z, corner.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Rigidbody() { Physics.movers.Add(this); }

        public Vector3 velocity = Vector3.zero;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints constraints = RigidbodyConstraints.None;

        /// <summary>The velocity with the frozen axes taken out.</summary>
        internal Vector3 Free(Vector3 v) => new Vector3(
            constraints.HasFlag(RigidbodyConstraints.FreezePositionX) ? 0 : v.x,
            constraints.HasFlag(RigidbodyConstraints.FreezePositionY) ? 0 : v.y,
            constraints.HasFlag(RigidbodyConstraints.FreezePositionZ) ? 0 : v.z);

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        /// <summary>Every collider, body and agent made, so a step need not search the scene.</summary>
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Component> movers = new List<Component>();

        internal static void Prune()
        {
            colliders.RemoveAll(c => c.destroyed);
            movers.RemoveAll(c => c.destroyed);
        }

        public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, out _);
        /// <summary>
        /// The default mask of -1 takes in every layer here, the Ignore Raycast layer too; Unity's
        /// default is Physics.DefaultRaycastLayers, which leaves that layer out.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = -1,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Cast(start, d.normalized, d.magnitude, out hitInfo, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction.normalized, maxDistance, out hitInfo, layerMask, queryTriggerInteraction);

        static IEnumerable<Collider> Colliders() => colliders.Where(c => c.Live);

        static bool Cast(Vector3 origin, Vector3 dir, float length, out RaycastHit hit, int mask, QueryTriggerInteraction q)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                // UseGlobal always hits triggers in this stub, unlike Unity, which follows
                // Physics.queriesHitTriggers.
                if ((mask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && q == QueryTriggerInteraction.Ignore)) continue;
                Bounds b = c.bounds;
                // Tests against the axis-aligned bounds, so a rotated box is hit where its
                // enclosing box is, unlike Unity, which tests the oriented box.
                if (b.Contains(origin) || !Slab(origin, dir, b, out float t, out Vector3 normal) || t > length || t >= best) continue;
                best = t;
                hit = new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = normal };
            }
            return hit.collider != null;
        }

        /// <summary>Entry distance of a ray into a box, with the face normal.</summary>
        static bool Slab(Vector3 o, Vector3 d, Bounds b, out float tEnter, out Vector3 normal)
        {
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, mn = { b.min.x, b.min.y, b.min.z }, mx = { b.max.x, b.max.y, b.max.z };
            tEnter = 0f; float tExit = float.MaxValue; int axis = 0; float sign = -1;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < mn[i] || oo[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - oo[i]) / dd[i], t2 = (mx[i] - oo[i]) / dd[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tEnter) { tEnter = t1; axis = i; sign = dd[i] > 0 ? -1 : 1; }
                tExit = Math.Min(tExit, t2);
                if (tEnter > tExit) return false;
            }
            normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            return true;
        }

        /// <summary>One physics step: bodies and agents move, then trigger pairs are found.</summary>
        internal static void Step(float dt)
        {
            Prune();
            foreach (Component c in movers.ToArray())
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
                if (c is Rigidbody rb && !rb.isKinematic && rb.velocity.sqrMagnitude > 0) c.transform.position += rb.Free(rb.velocity) * dt;
                else if (c is AI.NavMeshAgent agent) agent.Move(dt);
            }
            Triggers();
        }

        static void Triggers()
        {
            // Each collider's box and body are taken once a step.
            var all = Colliders().Select(c => (c, bounds: c.bounds, body: c.attachedRigidbody)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in all)
            {
                if (!t.c.isTrigger) continue;
                foreach (var o in all)
                {
                    if (o.c == t.c || (o.c.isTrigger && o.c.GetHashCode() < t.c.GetHashCode())) continue;
                    if (t.body == null && o.body == null) continue;
                    if (o.body != null && o.body == t.body) continue;
                    if (t.bounds.Intersects(o.bounds)) now.Add((t.c, o.c));
                }
            }
            // No OnTriggerStay is sent in this stub, unlike Unity, which sends it every physics
            // step while a pair keeps overlapping.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            // Pairs that ended because an object went inactive or was destroyed end quietly, as in Unity.
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList()) Send(pair, "OnTriggerExit");
            touching = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            Notify(pair.a, pair.b, message);
            Notify(pair.b, pair.a, message);
        }

        static void Notify(Collider self, Collider other, string message)
        {
            if (!self.Live) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) Messages.Call(c, message, other);
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks a straight line to its destination at its speed, facing where it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        public NavMeshAgent() { Physics.movers.Add(this); }

        public float speed = 3.5f;
        public float radius = 0.5f;
        public float stoppingDistance;
        public bool isStopped;
        public bool updateRotation = true;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            // Always true in this stub, without any NavMesh check; Unity returns false when the
            // destination cannot be set.
            return true;
        }

        public void ResetPath() => destination = null;

        internal void Move(float dt)
        {
            if (!isActiveAndEnabled || isStopped || !destination.HasValue) return;
            Vector3 pos = transform.position, target = new Vector3(destination.Value.x, pos.y, destination.Value.z);
            Vector3 d = target - pos;
            if (d.magnitude <= Math.Max(stoppingDistance, 0.01f)) return;
            // Moves at full speed from the first step in this stub, with no acceleration, path or
            // NavMesh height, and radius is never used; Unity's agent speeds up, follows a path
            // and stays on the mesh.
            transform.position = Vector3.MoveTowards(pos, target, speed * dt);
            if (updateRotation) transform.rotation = Quaternion.LookRotation(d);
        }
    }
}
