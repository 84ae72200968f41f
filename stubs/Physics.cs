// Stand-in for the Unity engine (not the engine): box and sphere colliders, queries against their
// world boxes, and a plain rigid-body step (gravity, resting on what is below, drag, collision enter).
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        internal bool Live => m_Enabled && !destroyed && gameObject.activeInHierarchy;
        internal virtual Vector3 LocalSize => Vector3.zero;
        internal virtual Vector3 LocalCenter => Vector3.zero;

        /// <summary>The world box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = Vector3.Scale(t.lossyScale, LocalSize) * 0.5f;
                Vector3 c = t.TransformPoint(LocalCenter);
                Quaternion q = t.rotation;
                Vector3 ax = q * new Vector3(s.x, 0, 0), ay = q * new Vector3(0, s.y, 0), az = q * new Vector3(0, 0, s.z);
                Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(c, e * 2);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize => size;
        internal override Vector3 LocalCenter => center;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// A non-uniform scale stretches this sphere per axis, and its world box is then built as
        /// for a rotated cube, whereas Unity scales the radius by the largest scale axis.
        /// </summary>
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
        internal override Vector3 LocalCenter => center;
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool freezeRotation;
        public float mass = 1;
        public float drag = 0.5f;
        internal List<Collider> contacts = new List<Collider>();

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
            // Unity's AddForce acts at the center of mass and adds no spin; this stub also adds
            // angular velocity derived from the force.
            if (!freezeRotation) angularVelocity += new Vector3(force.z, 0, -force.x) / mass;
        }

        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 d = transform.position - position;
            float dist = d.magnitude;
            if (dist > radius) return;
            Vector3 dir = dist > 1e-4f ? d / dist : Vector3.up;
            AddForce(dir * force * (1 - dist / radius), ForceMode.Impulse);
        }
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Candidates(int mask)
        {
            foreach (var c in Host.Colliders())
                if (c.Live && (mask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool hit = false;
            foreach (var c in Candidates(layerMask))
            {
                // Rays are tested against each collider's world box, not its true shape, and a ray
                // that starts inside a box hits it at distance 0, while Unity does not report
                // colliders that contain the ray's origin.
                if (RayBox(ray, c.bounds, out float d) && d <= best)
                {
                    best = d; hit = true;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
                }
            }
            return hit;
        }

        static bool RayBox(Ray r, Bounds b, out float t)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            Vector3 mn = b.min, mx = b.max;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { mn.x, mn.y, mn.z }, hi = { mx.x, mx.y, mx.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) { t = 0; return false; } continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { t = 0; return false; }
            }
            t = tmin;
            return true;
        }

        static float SqrDistance(Bounds b, Vector3 p)
        {
            Vector3 mn = b.min, mx = b.max;
            Vector3 q = new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
            return (q - p).sqrMagnitude;
        }

        static int Fill(IEnumerable<Collider> hits, Collider[] results)
        {
            int n = 0;
            foreach (var c in hits) { if (n >= results.Length) break; results[n++] = c; }
            return n;
        }

        static IEnumerable<Collider> Sphere(Vector3 p, float r, int mask)
        {
            // Overlaps are also tested against world boxes, so rotated or round colliders are
            // matched more loosely than in Unity.
            foreach (var c in Candidates(mask)) if (SqrDistance(c.bounds, p) <= r * r) yield return c;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
            => new List<Collider>(Sphere(position, radius, layerMask)).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
            => Fill(Sphere(position, radius, layerMask), results);

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask)
        {
            var probe = new BoxShape(center, halfExtents * 2, orientation);
            var list = new List<Collider>();
            foreach (var c in Candidates(layerMask)) if (c.bounds.Intersects(probe.bounds)) list.Add(c);
            return Fill(list, results);
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask)
        {
            var list = new List<Collider>();
            foreach (var c in Candidates(layerMask))
            {
                // The capsule is tested only at eleven points along its axis, not along its whole
                // length.
                for (int i = 0; i <= 10; i++)
                {
                    if (SqrDistance(c.bounds, Vector3.Lerp(point0, point1, i / 10f)) <= radius * radius) { list.Add(c); break; }
                }
            }
            return Fill(list, results);
        }

        struct BoxShape
        {
            public Bounds bounds;
            public BoxShape(Vector3 c, Vector3 size, Quaternion q)
            {
                Vector3 s = size * 0.5f;
                Vector3 ax = q * new Vector3(s.x, 0, 0), ay = q * new Vector3(0, s.y, 0), az = q * new Vector3(0, 0, s.z);
                Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                bounds = new Bounds(c, e * 2);
            }
        }

        /// <summary>One fixed step for every moving body.</summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Host.Bodies())
            {
                if (rb.isKinematic || rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                Transform t = rb.transform;
                rb.velocity += gravity * dt;
                t.position += rb.velocity * dt;
                if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 1e-6f)
                    t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;

                Collider own = rb.GetComponent<Collider>();
                if (own == null || !own.Live) continue;
                var touching = new List<Collider>();
                Bounds b = own.bounds;
                foreach (var c in Host.Colliders())
                {
                    if (!c.Live || c.isTrigger || own.isTrigger || c.transform == t || c.transform.IsChildOf(t) || t.IsChildOf(c.transform)) continue;
                    Bounds o = c.bounds;
                    if (!b.Intersects(o)) continue;
                    touching.Add(c);
                    // rest on the top of what is below
                    if (rb.velocity.y <= 0 && b.center.y >= o.max.y - 0.5f * b.size.y)
                    {
                        t.position += new Vector3(0, o.max.y - b.min.y, 0);
                        b = own.bounds;
                        rb.velocity = new Vector3(rb.velocity.x * 0.8f, 0, rb.velocity.z * 0.8f);
                        rb.angularVelocity *= 0.8f;
                        if (rb.velocity.sqrMagnitude < 1e-4f) rb.velocity = Vector3.zero;
                        if (rb.angularVelocity.sqrMagnitude < 1e-4f) rb.angularVelocity = Vector3.zero;
                    }
                }
                rb.velocity *= 1f / (1f + rb.drag * dt);
                rb.angularVelocity *= 1f / (1f + rb.drag * dt);
                var before = rb.contacts;
                rb.contacts = touching;
                // Only enter messages are sent; unlike Unity, no stay or exit message is ever
                // sent.
                foreach (var c in touching)
                {
                    if (before.Contains(c)) continue;
                    Host.Send(rb.gameObject, "OnCollisionEnter", new Collision { collider = c });
                    Host.Send(c.gameObject, "OnCollisionEnter", new Collision { collider = own });
                }
            }
        }
    }

}
