// A plain stand-in for Unity's physics: bodies that move by their velocity, ray and box casts against
// axis-aligned boxes, and OnCollisionEnter on first touch. No collision response; joints are data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        public static int GetMask(params string[] names) => names.Sum(n => 1 << Array.IndexOf(Host.layers, n));
    }

    public enum RigidbodyConstraints
    {
        None
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// Adds force times the fixed step straight to velocity with no mass, unlike Unity, whose
        /// default force mode also divides by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider : Component
    {
        internal Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal Transform body => attachedRigidbody ? attachedRigidbody.transform : transform;

        public Bounds bounds
        {
            get
            {
                // The box is centred on the transform's position and scaled per axis, with
                // rotation ignored, unlike Unity, where these bounds enclose the rotated box.
                var s = Vector3.Scale(((BoxCollider)this).size, transform.lossyScale) / 2;
                return new Bounds { center = transform.position, extents = new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)) };
            }
        }

        internal bool Holds(Vector3 p)
        {
            var b = bounds;
            return MathF.Abs(p.x - b.center.x) <= b.extents.x && MathF.Abs(p.y - b.center.y) <= b.extents.y && MathF.Abs(p.z - b.center.z) <= b.extents.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.body : null;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => collider.body;
        public GameObject gameObject => transform.gameObject;
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody;
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public SoftJointLimit highAngularXLimit, lowAngularXLimit, angularYLimit, angularZLimit;
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((a, b));
                ignored.Add((b, a));
            }
            else
            {
                ignored.Remove((a, b));
                ignored.Remove((b, a));
            }
        }

        public static bool GetIgnoreCollision(Collider a, Collider b) => ignored.Contains((a, b));

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = ~4) =>
            Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask, out hit);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) =>
            Cast(origin, direction, Vector3.zero, maxDistance, layerMask, out hit);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Cast(origin, direction, Vector3.zero, maxDistance, layerMask, out _);

        /// <summary>
        /// The orientation is ignored and the box stays axis-aligned, unlike Unity, which turns the
        /// cast box by it.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask) =>
            Cast(center, direction, halfExtents, maxDistance, layerMask, out _);

        // the nearest box on the mask's layers along the path, skipping boxes that already hold the start
        static bool Cast(Vector3 origin, Vector3 direction, Vector3 half, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default;
            var dir = direction.normalized;
            if (dir.magnitude == 0)
            {
                return false;
            }
            hit.distance = float.PositiveInfinity;
            foreach (var c in Colliders().Where(c => (layerMask >> c.gameObject.layer & 1) != 0 && !c.Holds(origin)))
            {
                var b = c.bounds;
                float near = 0, far = maxDistance;
                var normal = Vector3.zero;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float lo = b.center[i] - b.extents[i] - half[i], hi = b.center[i] + b.extents[i] + half[i];
                    if (MathF.Abs(dir[i]) < 1e-7f)
                    {
                        far = origin[i] < lo || origin[i] > hi ? -1 : far;
                        continue;
                    }
                    float t1 = (lo - origin[i]) / dir[i], t2 = (hi - origin[i]) / dir[i];
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        normal = i == 0 ? new Vector3(-Math.Sign(dir.x), 0, 0) : i == 1 ? new Vector3(0, -Math.Sign(dir.y), 0) : new Vector3(0, 0, -Math.Sign(dir.z));
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hit.distance)
                {
                    hit = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = c };
                }
            }
            return hit.collider;
        }

        static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().ToList();

        static bool Touch(Bounds a, Bounds b) =>
            Enumerable.Range(0, 3).All(i => MathF.Abs(a.center[i] - b.center[i]) <= a.extents[i] + b.extents[i]);

        // one fixed step: bodies move by their velocity, then first touches send OnCollisionEnter to both sides
        internal static void Step(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>().Where(rb => !rb.isKinematic))
            {
                if (rb.useGravity)
                {
                    rb.velocity += new Vector3(0, -9.81f, 0) * dt;
                }
                // Only position moves: angularVelocity and constraints are never applied here,
                // unlike Unity, which also turns the body by its angular velocity.
                rb.transform.position += rb.velocity * dt;
            }
            var colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb || !(ra && !ra.isKinematic || rb && !rb.isKinematic) || ignored.Contains((a, b)) || !Touch(a.bounds, b.bounds))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        var point = (a.bounds.center + b.bounds.center) / 2;
                        var normal = (a.bounds.center - b.bounds.center).normalized;
                        Enter(a, b, point, normal);
                        Enter(b, a, point, -normal);
                    }
                }
            }
            touching = now;
        }

        static void Enter(Collider self, Collider other, Vector3 point, Vector3 normal)
        {
            var collision = new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
            foreach (var script in self.body.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                script.Send("OnCollisionEnter", collision);
            }
        }

        internal static void Clear()
        {
            ignored.Clear();
            touching.Clear();
        }
    }
}
