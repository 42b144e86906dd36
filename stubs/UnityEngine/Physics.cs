// Stand-in for Unity's engine (UnityEngine), not Unity itself: plain physics. Every collider is a box
// of the given size (in world units) centred on its transform and turning with it. A rigidbody has
// mass 1 and unit inertia, drag 0 and angular drag 0.05, and no gravity; contacts neither bounce nor
// push apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        Vector3 force, torque;

        public void AddForce(Vector3 force) => this.force += force;
        public void AddTorque(Vector3 torque) => this.torque += torque;
        public void AddRelativeTorque(Vector3 torque) => this.torque += transform.rotation * torque;

        internal void Integrate(float dt)
        {
            velocity += force * dt;
            angularVelocity = (angularVelocity + torque * dt) * Mathf.Max(0, 1 - 0.05f * dt);
            force = torque = Vector3.zero;
            transform.position += velocity * dt;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        Vector3 Axis(int i) => transform.rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
        float Extent(Vector3[] axes, Vector3 along) =>
            Enumerable.Range(0, 3).Sum(i => Mathf.Abs(Vector3.Dot(axes[i], along)) * size[i] / 2);

        /// <summary>Separating axis test of two boxes.</summary>
        internal bool Overlaps(Collider other)
        {
            var d = other.transform.position - transform.position;
            if (d.magnitude > (size.magnitude + other.size.magnitude) / 2) return false;
            Vector3[] a = { Axis(0), Axis(1), Axis(2) }, b = { other.Axis(0), other.Axis(1), other.Axis(2) };
            var axes = a.Concat(b).Concat(a.SelectMany(x => b.Select(y => Vector3.Cross(x, y))));
            return axes.All(l => l.magnitude < 1e-4f || Mathf.Abs(Vector3.Dot(d, l)) <= Extent(a, l) + other.Extent(b, l));
        }

        /// <summary>Where a ray from outside the box first meets it.</summary>
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var inverse = Quaternion.Inverse(transform.rotation);
            Vector3 o = inverse * (ray.origin - transform.position), d = inverse * ray.direction, normal = default;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float h = size[i] / 2;
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (Mathf.Abs(o[i]) > h) return false;
                    continue;
                }
                float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    normal = Vector3.zero;
                    normal[i] = -MathF.Sign(d[i]);
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0 || near > maxDistance) return false;
            hit = new RaycastHit { point = ray.origin + ray.direction * near, normal = transform.rotation * normal, distance = near, collider = this };
            return true;
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    /// <summary>Marks the ground.</summary>
    public class Terrain : Behaviour { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        // User layers are numbered from 8 in the order their names are first asked for.
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new number here, counting on from 8 (the first gives 1 + 7 =
            // 8, the next 2 + 7 = 9), unlike Unity, which returns -1; GetMask so sets a bit for
            // every name, where Unity skips undefined ones.
            if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = layers.Count + 7;
            return layer;
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>The nearest collider on the masked layers that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (var c in Simulation.Active().OfType<Collider>())
                if ((layerMask & 1 << c.gameObject.layer) != 0 && c.Raycast(ray, maxDistance, out var hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            return found;
        }

        /// <summary>Moves the rigidbodies one fixed step, then tells each whose collider starts to
        /// overlap another: OnTriggerEnter for a trigger, OnCollisionEnter for a solid collider.</summary>
        internal static void Step()
        {
            var active = Simulation.Active();
            var bodies = active.OfType<Rigidbody>().ToArray();
            foreach (var body in bodies) body.Integrate(Time.fixedDeltaTime);
            var colliders = active.OfType<Collider>().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var body in bodies)
            {
                // Only a collider on the body's own object counts, unlike Unity, where colliders
                // on child objects also belong to the rigidbody.
                var own = body.GetComponent<Collider>();
                if (own == null) continue;
                foreach (var other in colliders)
                {
                    if (other.gameObject == body.gameObject || !own.Overlaps(other) || !now.Add((own, other)) || touching.Contains((own, other)))
                        continue;
                    // Only the body's own scripts are told; Unity tells the other object's scripts
                    // as well.
                    foreach (var b in body.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (other.isTrigger) Simulation.Invoke(b, "OnTriggerEnter", other);
                        else Simulation.Invoke(b, "OnCollisionEnter", new Collision { collider = other });
                    }
                }
            }
            touching = now;
        }
    }
}
