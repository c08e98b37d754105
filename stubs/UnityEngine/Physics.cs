// Stand-in for Unity's physics (plain): axis-aligned box colliders, velocity-moved rigidbodies, contact and trigger messages, Raycast, OverlapSphere, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
        internal virtual Vector3 Center { get { return transform.position; } }
        internal virtual Vector3 HalfSize { get { return Vector3.zero; } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center { get { return transform.TransformPoint(center); } }
        internal override Vector3 HalfSize
        {
            // Only the box's extent along the world axes is used and rotation is ignored, so a
            // turned box keeps its unturned bounds, while Unity's BoxCollider turns with its
            // transform.
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2f; }
        }
    }

    public sealed class Rigidbody : Component
    {
        /// <summary>
        /// Velocity changes only by assignment or AddForce, with no gravity, drag or collision
        /// response, while Unity's Rigidbody falls under gravity by default.
        /// </summary>
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int m) { return new LayerMask { mask = m }; }
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            if (!layers.TryGetValue(name, out int l))
            {
                // An unknown name gets a new layer number, 8 at first and then one above the
                // highest so far, while Unity returns -1 for a name that is not defined.
                l = Math.Max(7, layers.Values.Max()) + 1;
                layers[name] = l;
            }
            return l;
        }
        public static string LayerToName(int layer) { return layers.FirstOrDefault(p => p.Value == layer).Key ?? ""; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        // The project's layer collision matrix (set by the host): pairs of layers that never touch.
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        static IEnumerable<Collider> Colliders()
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();
        }

        static bool Overlap(Collider a, Collider b, out Vector3 depth)
        {
            Vector3 d = b.Center - a.Center, s = a.HalfSize + b.HalfSize;
            depth = new Vector3(s.x - Math.Abs(d.x), s.y - Math.Abs(d.y), s.z - Math.Abs(d.z));
            return depth.x >= 0 && depth.y >= 0 && depth.z >= 0;
        }

        internal static void Step(float dt)
        {
            foreach (GameObject g in Engine.LiveObjects().Where(g => g.activeInHierarchy))
            {
                Rigidbody r = g.GetComponent<Rigidbody>();
                if (r != null && !r.isKinematic && r.velocity != Vector3.zero) g.transform.position += r.velocity * dt;
            }
            Collider[] all = Colliders().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.transform.root == b.transform.root && a.attachedRigidbody == b.attachedRigidbody && a.attachedRigidbody != null) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    if (!Overlap(a, b, out Vector3 depth)) continue;
                    now.Add((a, b));
                    bool isNew = !touching.Contains((a, b));
                    if (a.isTrigger || b.isTrigger)
                    {
                        string m = isNew ? "OnTriggerEnter" : "OnTriggerStay";
                        Send(a, m, b);
                        Send(b, m, a);
                    }
                    else if (isNew)
                    {
                        // Only a new contact sends OnCollisionEnter, and this stub sends no
                        // OnCollisionStay or OnCollisionExit and does not push the bodies apart,
                        // while Unity sends both and separates non-kinematic bodies.
                        Send(a, "OnCollisionEnter", Contact(a, b, depth));
                        Send(b, "OnCollisionEnter", Contact(b, a, depth));
                    }
                }
            foreach (var pair in touching)
                if (!now.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger) && pair.Item1 && pair.Item2)
                {
                    Send(pair.Item1, "OnTriggerExit", pair.Item2);
                    Send(pair.Item2, "OnTriggerExit", pair.Item1);
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        // The contact seen from self: the face normal of other's box that points towards self.
        static Collision Contact(Collider self, Collider other, Vector3 depth)
        {
            Vector3 d = self.Center - other.Center, n;
            if (depth.x <= depth.y && depth.x <= depth.z) n = new Vector3(Math.Sign(d.x) == 0 ? 1 : Math.Sign(d.x), 0, 0);
            else if (depth.z <= depth.y) n = new Vector3(0, 0, Math.Sign(d.z) == 0 ? 1 : Math.Sign(d.z));
            else n = new Vector3(0, Math.Sign(d.y) == 0 ? 1 : Math.Sign(d.y), 0);
            Vector3 point = self.Center - Vector3.Scale(n, self.HalfSize);
            return new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = n } } };
        }

        static void Send(Collider target, string message, object arg)
        {
            if (!target) return;
            var receivers = new List<GameObject> { target.gameObject };
            Rigidbody r = target.attachedRigidbody;
            if (r != null && r.gameObject != target.gameObject) receivers.Add(r.gameObject);
            foreach (GameObject g in receivers)
                foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled && b.awoken) Engine.Call(b, message, arg);
        }

        static bool OnMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                if (!OnMask(c, layerMask)) continue;
                Vector3 min = c.Center - c.HalfSize, max = c.Center + c.HalfSize;
                // tmin starts at 0, so an origin inside a box hits that box at distance 0, while
                // Unity's Raycast does not detect a collider that its origin starts inside.
                float tmin = 0f, tmax = maxDistance;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    if (Math.Abs(dir[k]) < 1e-8f) { miss = origin[k] < min[k] || origin[k] > max[k]; continue; }
                    float t1 = (min[k] - origin[k]) / dir[k], t2 = (max[k] - origin[k]) / dir[k];
                    tmin = Math.Max(tmin, Math.Min(t1, t2));
                    tmax = Math.Min(tmax, Math.Max(t1, t2));
                    miss = tmin > tmax;
                }
                if (!miss && tmin < best)
                {
                    best = tmin;
                    hit = new RaycastHit { collider = c, point = origin + dir * tmin, distance = tmin };
                }
            }
            return hit.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
        {
            return Colliders().Where(c => OnMask(c, layerMask)).Where(c =>
            {
                Vector3 min = c.Center - c.HalfSize, max = c.Center + c.HalfSize;
                Vector3 p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (p - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        internal static void Reset() { touching.Clear(); ignoredLayers.Clear(); }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get
            {
                return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float Focal { get { return pixelHeight / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float z = local.z == 0f ? 1e-6f : local.z;
            return new Vector3(pixelWidth / 2f + local.x * Focal / z, pixelHeight / 2f + local.y * Focal / z, local.z);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 local = new Vector3(screen.x - pixelWidth / 2f, screen.y - pixelHeight / 2f, Focal);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 ScreenToViewportPoint(Vector3 screen) { return new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z); }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves its transform straight to the destination while enabled (no navmesh).</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool hasPath;
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity { get; private set; }
        public Vector3 destination { get { return target; } set { SetDestination(value); } }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0f; } }
        public bool SetDestination(Vector3 t) { target = t; hasPath = true; return true; }

        internal void Move(float dt)
        {
            if (!hasPath || !isActiveAndEnabled) { velocity = Vector3.zero; return; }
            Vector3 d = target - transform.position;
            d.y = 0f;
            if (d.magnitude <= stoppingDistance) { velocity = Vector3.zero; return; }
            Vector3 step = Vector3.MoveTowards(Vector3.zero, d, Math.Max(0f, Math.Min(speed * dt, d.magnitude - stoppingDistance)));
            transform.position += step;
            velocity = d.normalized * speed;
        }
    }
}
