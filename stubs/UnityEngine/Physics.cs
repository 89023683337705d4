// Stand-in for Unity's physics, kept plain: colliders are axis-aligned boxes, raycasts and
// overlaps test those boxes, and each fixed step moves non-kinematic bodies by velocity and
// gravity, stops them against solid colliders one axis at a time and sends trigger and
// collision messages on a new overlap or contact.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
    public enum RigidbodyInterpolation { None, Interpolate }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag;
        public bool isKinematic, useGravity = true, freezeRotation;
        public RigidbodyInterpolation interpolation;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force) velocity += force / mass * Engine.step;
            else if (mode == ForceMode.Acceleration) velocity += force * Engine.step;
            else if (mode == ForceMode.Impulse) velocity += force / mass;
            else velocity += force;
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 dir = transform.position - explosionPosition;
            float dist = dir.magnitude;
            // A zero radius returns here for any body away from the centre; in Unity a zero radius
            // applies the full force at any distance.
            if (dist > explosionRadius) return;
            AddForce((dist > 0f ? dir / dist : Vector3.up) * explosionForce * (1f - dist / explosionRadius));
        }
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal abstract Vector3 Half { get; }

        /// <summary>
        /// The box is axis-aligned and ignores the transform's rotation. A sphere or capsule is
        /// treated as the box around it, so its corners can collide or be hit where Unity's exact
        /// shapes would not.
        /// </summary>
        public void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(transform.lossyScale, Half);
            Vector3 e = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            min = c - e;
            max = c + e;
        }

        internal GameObject Target => attachedRigidbody != null ? attachedRigidbody.gameObject : gameObject;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Half => size / 2f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Half => Vector3.one * radius;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;

        internal override Vector3 Half => new Vector3(radius, Math.Max(radius, height / 2f), radius);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform => collider == null ? null : (collider.attachedRigidbody?.transform ?? collider.transform);
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;

        public Transform transform => collider.attachedRigidbody?.transform ?? collider.transform;
        public GameObject gameObject => transform.gameObject;
    }

    public struct LayerMask
    {
        public static int GetMask(params string[] layerNames) => layerNames.Select(n => Array.IndexOf(Engine.layers, n)).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }

    public static class Physics
    {
        const float epsilon = 1E-04f;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), inside = new HashSet<(Collider, Collider)>();

        static List<Collider> All() => Engine.Live<Collider>().Where(c => c.enabled).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(new Ray(origin, direction), out _, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, ~(1 << 2));

        // The nearest box the ray enters; a box that holds the ray's origin is passed over.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default(RaycastHit);
            if (ray.direction == Vector3.zero) return false;
            foreach (var c in All())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                c.Bounds(out var min, out var max);
                if (Overlap(ray.origin, ray.origin, min, max, -1)) continue;
                if (!Enter(ray, min, max, out float t) || t > maxDistance || (hit.collider != null && t >= hit.distance)) continue;
                hit = new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = c };
            }
            return hit.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => All().Where(c =>
        {
            c.Bounds(out var min, out var max);
            var p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
            return (p - position).sqrMagnitude <= radius * radius;
        }).ToArray();

        static bool Enter(Ray r, Vector3 min, Vector3 max, out float t)
        {
            float near = 0f, far = float.MaxValue;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i];
                if (Math.Abs(d) < 1E-08f)
                {
                    if (o < min[i] || o > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                near = Math.Max(near, t1);
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            t = near;
            return true;
        }

        // Strict overlap of two boxes on every axis but skip.
        static bool Overlap(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, int skip)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i != skip && (a0[i] >= b1[i] - epsilon || b0[i] >= a1[i] - epsilon)) return false;
            }
            return true;
        }

        static (Collider, Collider) Pair(Collider a, Collider b) => a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);

        /// <summary>
        /// Bodies never turn here: angularVelocity and freezeRotation are never read. A contact
        /// only zeroes the velocity on the blocked axis, with no bounce or friction as Unity's
        /// materials give.
        /// </summary>
        internal static void Step()
        {
            float dt = Engine.step;
            var all = All();
            var solid = all.Where(c => !c.isTrigger).ToList();
            var attached = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var contacts = new Dictionary<(Collider, Collider), Vector3>();
            foreach (var body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
                var own = solid.Where(c => attached[c] == body).ToList();
                var others = solid.Where(c => attached[c] != body).ToList();
                Vector3 v = body.velocity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float d = v[axis] * dt;
                    if (d == 0f) continue;
                    Collider mover = null, blocker = null;
                    foreach (var c in own)
                    {
                        c.Bounds(out var a0, out var a1);
                        foreach (var o in others)
                        {
                            o.Bounds(out var b0, out var b1);
                            if (!Overlap(a0, a1, b0, b1, axis)) continue;
                            float gap = d > 0f ? b0[axis] - a1[axis] : b1[axis] - a0[axis];
                            if (d > 0f ? gap < -epsilon : gap > epsilon) continue;
                            gap = d > 0f ? Math.Max(gap, 0f) : Math.Min(gap, 0f);
                            if (Math.Abs(gap) <= Math.Abs(d))
                            {
                                d = gap;
                                mover = c;
                                blocker = o;
                            }
                        }
                    }
                    var p = body.transform.position;
                    p[axis] += d;
                    body.transform.position = p;
                    if (blocker == null) continue;
                    var other = attached[blocker];
                    contacts[Pair(mover, blocker)] = body.velocity - (other != null ? other.velocity : Vector3.zero);
                    v[axis] = 0f;
                }
                body.velocity = v;
            }
            var overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = attached[a], rb = attached[b];
                    if (!a.isTrigger && !b.isTrigger || ra == null && rb == null || ra != null && ra == rb) continue;
                    a.Bounds(out var a0, out var a1);
                    b.Bounds(out var b0, out var b1);
                    if (Overlap(a0, a1, b0, b1, -1)) overlaps.Add(Pair(a, b));
                }
            }
            // Only enter messages are sent. Unity also sends stay and exit messages for triggers
            // and collisions, which no pair gets in this stub.
            var entered = overlaps.Where(p => !inside.Contains(p)).ToList();
            var hits = contacts.Where(p => !touching.Contains(p.Key)).ToList();
            inside = overlaps;
            touching = new HashSet<(Collider, Collider)>(contacts.Keys);
            foreach (var (a, b) in entered)
            {
                Trigger(a, b);
                Trigger(b, a);
            }
            foreach (var hit in hits)
            {
                var (a, b) = hit.Key;
                Engine.SendTo(a.Target, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = hit.Value });
                Engine.SendTo(b.Target, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = hit.Value });
            }
        }

        static void Trigger(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            Engine.SendTo(self.gameObject, "OnTriggerEnter", other);
            if (self.Target != self.gameObject) Engine.SendTo(self.Target, "OnTriggerEnter", other);
        }
    }
}
