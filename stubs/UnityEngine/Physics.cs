// Stand-in for Unity's 3D physics: colliders as simple world shapes, trigger messages, overlap, ray and sweep queries, layers.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    /// <summary>Named by the game's xLua configuration only.</summary>
    public struct Ray2D
    {
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>Unity's built-in layers, then the game's own.</summary>
        private static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Enemy", "DeadBody", "PlayerInMainMap" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Layers, layerName);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;

        /// <summary>Moves this body's colliders along the direction and reports the first other collider they would touch.</summary>
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            direction = direction.normalized;
            List<Collider> all = Physics.Live();
            foreach (Collider own in all)
            {
                if (own.attachedRigidbody != this)
                {
                    continue;
                }
                Physics.Shape moving = own.WorldShape().AsCapsule();
                foreach (Collider other in all)
                {
                    if (other.attachedRigidbody == this)
                    {
                        continue;
                    }
                    Physics.Shape target = other.WorldShape();
                    float travelled = 0f;
                    for (int i = 0; i < 64 && travelled <= hitInfo.distance; i++)
                    {
                        Vector3 offset = direction * travelled;
                        float gap = Physics.MinDistance(target, moving.a + offset, moving.b + offset) - moving.r;
                        if (gap <= 1E-04f)
                        {
                            hitInfo = new RaycastHit { collider = other, distance = travelled };
                            break;
                        }
                        travelled += gap;
                    }
                }
            }
            return hitInfo.collider != null;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }

        /// <summary>The Rigidbody on this object or its nearest parent.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Physics.Shape s = WorldShape();
                return new Bounds((s.min + s.max) * 0.5f, s.max - s.min);
            }
        }

        /// <summary>Radii scale with the largest component of the object's world scale.</summary>
        internal float Scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        /// <summary>The point of the collider nearest to the position (the position itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 position) { return WorldShape().ClosestPoint(position); }

        internal abstract Physics.Shape WorldShape();
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override Physics.Shape WorldShape()
        {
            Vector3 c = transform.TransformPoint(center);
            return Physics.Shape.Capsule(c, c, radius * Scale);
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        /// <summary>The axis of the capsule: 0 = x, 1 = y, 2 = z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>The segment between the centres of the end caps, swept by the radius.</summary>
        internal override Physics.Shape WorldShape()
        {
            Vector3 axis = (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward) * Mathf.Max(height * 0.5f - radius, 0f);
            return Physics.Shape.Capsule(transform.TransformPoint(center - axis), transform.TransformPoint(center + axis), radius * Scale);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>An axis-aligned box (the object's rotation is not applied).</summary>
        internal override Physics.Shape WorldShape()
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            Vector3 half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            return Physics.Shape.Box(c - half, c + half);
        }
    }

    public class Rigidbody2D : Component
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        /// <summary>A collider in world space: a segment (a point for a sphere) swept by a radius, or an axis-aligned box.</summary>
        internal struct Shape
        {
            internal bool box;
            internal Vector3 a, b;
            internal float r;
            internal Vector3 min, max;

            internal static Shape Capsule(Vector3 a, Vector3 b, float r)
            {
                Vector3 e = new Vector3(r, r, r);
                return new Shape { a = a, b = b, r = r, min = Min(a, b) - e, max = Max(a, b) + e };
            }

            internal static Shape Box(Vector3 min, Vector3 max)
            {
                return new Shape { box = true, a = (min + max) * 0.5f, b = (min + max) * 0.5f, r = 0f, min = min, max = max };
            }

            /// <summary>A box as its bounding sphere, for sweeps.</summary>
            internal Shape AsCapsule() { return box ? Capsule(a, a, (max - min).magnitude * 0.5f) : this; }

            /// <summary>Signed distance from the point to the surface (negative inside).</summary>
            internal float Distance(Vector3 p)
            {
                if (!box)
                {
                    Vector3 ab = b - a;
                    float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                    return (p - (a + ab * t)).magnitude - r;
                }
                Vector3 d = Max(min - p, p - max);
                float inside = Mathf.Min(Mathf.Max(d.x, Mathf.Max(d.y, d.z)), 0f);
                return Max(d, Vector3.zero).magnitude + inside;
            }

            /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
            internal Vector3 ClosestPoint(Vector3 p)
            {
                if (box)
                {
                    return Min(Max(p, min), max);
                }
                Vector3 ab = b - a;
                Vector3 axis = a + ab * (ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f);
                return (p - axis).magnitude <= r ? p : axis + (p - axis).normalized * r;
            }
        }

        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        /// <summary>The enabled colliders on active objects.</summary>
        internal static List<Collider> Live()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled)
                {
                    live.Add(c);
                }
            }
            return live;
        }

        /// <summary>
        /// Called by the frame loop after FixedUpdate: for each overlapping pair where one is a trigger and one has a
        /// Rigidbody (not both the same), OnTriggerEnter on the first frame, OnTriggerStay while it lasts, OnTriggerExit
        /// when it ends, on the scripts of both colliders' objects and of their Rigidbodies' objects.
        /// </summary>
        public static void Step()
        {
            List<Collider> live = Live();
            Shape[] shapes = live.ConvertAll(c => c.WorldShape()).ToArray();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    Rigidbody ra = a.attachedRigidbody;
                    Rigidbody rb = b.attachedRigidbody;
                    if (!a.isTrigger && !b.isTrigger || ra == rb || !Overlap(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    (Collider, Collider) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    touching.Add(pair);
                    string message = s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
                    Send(a, b, message);
                    Send(b, a, message);
                }
            }
            foreach ((Collider a, Collider b) in s_Touching)
            {
                if (!touching.Contains((a, b)) && live.Contains(a) && live.Contains(b) && a && b)
                {
                    Send(a, b, "OnTriggerExit");
                    Send(b, a, "OnTriggerExit");
                }
            }
            s_Touching = touching;
        }

        private static void Send(Collider self, Collider other, string message)
        {
            if (!self || !other)
            {
                return;
            }
            GameObject go = self.gameObject;
            SendToScripts(go, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go)
            {
                SendToScripts(body.gameObject, message, other);
            }
        }

        /// <summary>Like Unity, trigger messages reach disabled scripts too.</summary>
        private static void SendToScripts(GameObject go, string message, Collider other)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour script && script)
                {
                    EngineLoop.Call(script, message, other);
                }
            }
        }

        internal static void Reset() { s_Touching.Clear(); }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Live().FindAll(c => InMask(c, layerMask) && c.WorldShape().Distance(position) <= radius).ToArray();
        }

        /// <summary>The nearest collider the ray enters within maxDistance; colliders holding the origin are not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            foreach (Collider c in Live())
            {
                Shape s = c.WorldShape();
                if (!InMask(c, layerMask) || s.Distance(ray.origin) <= 0f)
                {
                    continue;
                }
                float travelled = 0f;
                for (int i = 0; i < 128 && travelled <= hitInfo.distance; i++)
                {
                    float d = s.Distance(ray.origin + ray.direction * travelled);
                    if (d <= 1E-04f)
                    {
                        hitInfo = new RaycastHit { collider = c, distance = travelled };
                        break;
                    }
                    travelled += d;
                }
            }
            return hitInfo.collider != null;
        }

        private static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
        private static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }

        private static bool InMask(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        private static bool Overlap(Shape s, Shape t)
        {
            if (s.min.x > t.max.x || t.min.x > s.max.x || s.min.y > t.max.y || t.min.y > s.max.y || s.min.z > t.max.z || t.min.z > s.max.z)
            {
                return false;
            }
            if (s.box && t.box)
            {
                return true;
            }
            return s.box ? MinDistance(s, t.a, t.b) <= t.r : MinDistance(t, s.a, s.b) <= s.r;
        }

        /// <summary>The least distance from the shape to a point of the segment (the distance is convex along it).</summary>
        internal static float MinDistance(Shape s, Vector3 p, Vector3 q)
        {
            float lo = 0f;
            float hi = 1f;
            for (int i = 0; i < 30 && p != q; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (s.Distance(p + (q - p) * m1) < s.Distance(p + (q - p) * m2))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return s.Distance(p + (q - p) * ((lo + hi) * 0.5f));
        }
    }
}
