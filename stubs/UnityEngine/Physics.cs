// Stand-in for the Unity engine: layer masks, colliders, rigidbodies, collisions and the scene
// queries. There is no simulation: Raycast and OverlapSphere test the active, enabled colliders of
// the scene by their world bounds and layers, a CharacterController moves its transform by the
// motion given, on the ground plane y = 0, stopped by the bounds of the solid colliders, and a
// trigger tells when a body (a collider with a rigidbody, or a character controller) comes into
// its bounds or leaves them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        /// <summary>Unity's built-in layers; the project's own are named by the host (StandIn.Host.SetLayerName).</summary>
        internal static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on the collider's object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world-space box the queries test.</summary>
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
    }

    /// <summary>A unit box around its transform, turned and scaled with it.</summary>
    public class BoxCollider : Collider
    {
        internal override Bounds WorldBounds()
        {
            Bounds b = new Bounds(transform.position, Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
            return b;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get { return new Vector3(0, -9.81f, 0); } }

        /// <summary>The active, enabled colliders on the layers of the mask (triggers too, as Unity's queries hit them).</summary>
        internal static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Object o in Engine.FindObjects(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
            }
        }

        /// <summary>The nearest collider the ray enters within maxDistance; one that holds the origin is not hit, as in Unity.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Colliders(layerMask))
            {
                float d;
                Vector3 normal;
                if (!IntersectRay(c.WorldBounds(), ray, out d, out normal) || d > maxDistance || (found && d >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = normal, distance = d, collider = c };
                found = true;
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if (c.WorldBounds().SqrDistance(position) <= radius * radius) list.Add(c);
            return list.ToArray();
        }

        static List<KeyValuePair<Collider, Collider>> s_touching = new List<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// Once a frame, after FixedUpdate: OnTriggerEnter on both objects when a body comes into a
        /// trigger's bounds, OnTriggerExit when it leaves them (or one of them goes).
        /// </summary>
        internal static void UpdateTriggers()
        {
            List<Collider> all = new List<Collider>(Colliders(-1));
            List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in all)
            {
                if (!trigger.isTrigger) continue;
                foreach (Collider body in all)
                    if (!body.isTrigger && body.gameObject != trigger.gameObject && (body.attachedRigidbody != null || body is CharacterController)
                        && CharacterController.Overlap(trigger.WorldBounds(), body.WorldBounds()))
                        touching.Add(new KeyValuePair<Collider, Collider>(trigger, body));
            }
            List<KeyValuePair<Collider, Collider>> before = s_touching;
            s_touching = touching;
            foreach (KeyValuePair<Collider, Collider> p in touching)
                if (!before.Contains(p)) Touch(p, "OnTriggerEnter");
            foreach (KeyValuePair<Collider, Collider> p in before)
                if (!touching.Contains(p) && p.Key && p.Value) Touch(p, "OnTriggerExit");
        }

        static void Touch(KeyValuePair<Collider, Collider> p, string message)
        {
            if (p.Key) Engine.SendMessage(p.Key.gameObject, message, p.Value);
            if (p.Key && p.Value) Engine.SendMessage(p.Value.gameObject, message, p.Key);
        }

        /// <summary>Slab test: the distance at which the ray enters the box and the face it enters by.</summary>
        static bool IntersectRay(Bounds b, Ray ray, out float distance, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min[i] || o > max[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (Math.Min(t1, t2) > tmin)
                {
                    tmin = Math.Min(t1, t2);
                    normal = Vector3.zero;
                    normal[i] = d > 0 ? -1 : 1;
                }
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            distance = tmin;
            return tmin >= 0 && tmax >= tmin;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
    }

    /// <summary>
    /// A box standing on its transform's position (0.5 wide each way, 2 high). Move goes axis by
    /// axis: vertical first, then x and z; each step stops at the face of a solid collider it would
    /// enter (not the controller's own, nor triggers) and the vertical one also at the ground plane
    /// y = 0. It is grounded when its last move was stopped from below; the colliders met get
    /// OnControllerColliderHit on the controller's object.
    /// </summary>
    public class CharacterController : Collider
    {
        const float Radius = 0.5f, Height = 2f;

        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        internal override Bounds WorldBounds() { return Box(transform.position); }

        static Bounds Box(Vector3 feet) { return new Bounds(feet + new Vector3(0, Height / 2, 0), new Vector3(Radius * 2, Height, Radius * 2)); }

        internal static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (a.max[i] <= b.min[i] || a.min[i] >= b.max[i]) return false;
            return true;
        }

        public void Move(Vector3 motion)
        {
            List<Collider> solid = new List<Collider>();
            foreach (Collider c in Physics.Colliders(-1))
            {
                if (c.isTrigger) continue;
                bool own = false;
                for (Transform t = c.transform; t != null && !own; t = t.parent) own = t == transform;
                if (!own) solid.Add(c);
            }

            Vector3 start = transform.position, pos = start;
            bool grounded = false;
            List<Collider> met = new List<Collider>();
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float step = motion[axis];
                if (step == 0) continue;
                Vector3 next = pos;
                next[axis] += step;
                foreach (Collider c in solid)
                {
                    Bounds b = c.WorldBounds();
                    if (Overlap(Box(pos), b) || !Overlap(Box(next), b)) continue;
                    float half = axis == 1 ? 0 : Radius;
                    next[axis] = step > 0 ? b.min[axis] - (axis == 1 ? Height : half) : b.max[axis] + half;
                    if (axis == 1 && step < 0) grounded = true;
                    if (!met.Contains(c)) met.Add(c);
                }
                if (axis == 1 && next.y < 0)
                {
                    next.y = 0;
                    grounded = true;
                }
                pos = next;
            }

            transform.position = pos;
            isGrounded = grounded;
            velocity = Time.deltaTime > 0 ? (pos - start) / Time.deltaTime : Vector3.zero;
            foreach (Collider c in met)
                Engine.SendMessage(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = c });
        }
    }
}
