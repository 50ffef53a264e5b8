// Stands in for UnityEngine's physics: Rigidbody, colliders, Collision and Physics (plain axis-aligned overlap, no solver).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1f, angularDrag = 0.05f;

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) f *= Time.fixedDeltaTime;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) f /= mass;
            return f;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }

        public void AddExplosionForce(float power, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 p = transform.position;
            float dist = Vector3.Distance(p, position);
            if (radius > 0f && dist > radius) return;
            Vector3 dir = (p - (position - Vector3.up * upwardsModifier)).normalized;
            AddForce(dir * (radius > 0f ? power * (1f - dist / radius) : power), mode);
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public abstract Bounds bounds { get; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        protected Vector3 WorldCenter(Vector3 local) => transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 e = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                Quaternion r = transform.rotation;
                Vector3 a = r * new Vector3(e.x, 0, 0), b = r * new Vector3(0, e.y, 0), c = r * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(Mathf.Abs(a.x) + Mathf.Abs(b.x) + Mathf.Abs(c.x),
                    Mathf.Abs(a.y) + Mathf.Abs(b.y) + Mathf.Abs(c.y), Mathf.Abs(a.z) + Mathf.Abs(b.z) + Mathf.Abs(c.z));
                return new Bounds(WorldCenter(center), ext * 2f);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(WorldCenter(center), Vector3.one * (2f * r));
            }
        }
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
        {
            var hits = new List<Collider>();
            foreach (Collider c in Engine.Active<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                Vector3 q = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
                // The sphere is tested against each collider's axis-aligned bounds, so a rotated
                // box can report hits that Unity, which tests the true shape, would not.
                if ((q - position).sqrMagnitude <= radius * radius) hits.Add(c);
            }
            return hits.ToArray();
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Engine.Active<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.angularDrag > 0f) rb.angularVelocity *= Mathf.Clamp01(1f - rb.angularDrag * dt);
                Transform t = rb.transform;
                Vector3 p = t.position + rb.velocity * dt;
                // Bodies stop at a fixed floor at y = 0 with no bounce, while Unity has no such
                // implicit ground, and colliders here never push bodies apart.
                if (p.y < 0f) { p.y = 0f; if (rb.velocity.y < 0f) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z); }
                t.position = p;
                float w = rb.angularVelocity.magnitude;
                if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
            }
            Detect();
        }

        static void Detect()
        {
            var cols = new List<Collider>();
            foreach (Collider c in Engine.Active<Collider>()) if (c.enabled) cols.Add(c);
            var bodies = new Rigidbody[cols.Count];
            var boxes = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].attachedRigidbody; boxes[i] = cols[i].bounds; }
            var now = new HashSet<(Collider, Collider)>();
            var started = new List<(int, int)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || (bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j]) continue;
                    if (ignored[a.gameObject.layer, b.gameObject.layer] || !boxes[i].Intersects(boxes[j])) continue;
                    now.Add((a, b));
                    // Only pairs that begin overlapping are queued, so just Enter messages go out,
                    // while Unity also sends Stay and Exit messages.
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) started.Add((i, j));
                }
            touching = now;
            foreach (var (i, j) in started)
            {
                Collider a = cols[i], b = cols[j];
                if (a.isTrigger || b.isTrigger) { Tell(a, bodies[i], "OnTriggerEnter", b); Tell(b, bodies[j], "OnTriggerEnter", a); }
                else
                {
                    Tell(a, bodies[i], "OnCollisionEnter", new Collision { collider = b, rigidbody = bodies[j] });
                    Tell(b, bodies[j], "OnCollisionEnter", new Collision { collider = a, rigidbody = bodies[i] });
                }
            }
        }

        static void Tell(Collider c, Rigidbody body, string message, object arg)
        {
            if (c == null || !c.gameObject.activeInHierarchy) return;
            Engine.Send(c.gameObject, message, arg);
            if (body != null && body.gameObject != c.gameObject && body.gameObject.activeInHierarchy) Engine.Send(body.gameObject, message, arg);
        }
    }
}
