// Stand-in for the Unity engine's physics: axis-aligned boxes only, no physics engine. Colliders,
// CharacterController.Move sliding axis by axis, ray and sphere casts, trigger enter and exit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Ignore,
        Collide
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return Enumerable.Range(0, 3).All(i => point[i] >= lo[i] && point[i] <= hi[i]);
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world box around the collider.</summary>
        public abstract Bounds bounds { get; }

        internal bool InScene => enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                // The box turned with its transform: each world axis gets the projections of the three
                // turned half sizes.
                Quaternion rotation = transform.rotation;
                Vector3 x = rotation * new Vector3(size.x * 0.5f, 0f, 0f);
                Vector3 y = rotation * new Vector3(0f, size.y * 0.5f, 0f);
                Vector3 z = rotation * new Vector3(0f, 0f, size.z * 0.5f);
                Vector3 extents = new Vector3(
                    Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                    Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                    Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                return new Bounds(transform.position + rotation * center, extents * 2f);
            }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// Fixed at 2 and read-only here; Unity lets height be set.
        /// </summary>
        public float height { get; } = 2f;
        public bool isGrounded { get; private set; }

        /// <summary>
        /// A box around the controller, where Unity's controller is a capsule.
        /// </summary>
        public override Bounds bounds =>
            new Bounds(transform.position + transform.rotation * center, new Vector3(radius * 2f, height, radius * 2f));

        /// <summary>Moves by motion, sliding along every other solid collider, one axis at a time.</summary>
        public void Move(Vector3 motion)
        {
            // Unity's Move returns CollisionFlags and climbs steps and slopes; this one returns
            // nothing and only slides box against box.
            if (!enabled)
            {
                return;
            }
            const float skin = 1e-4f;
            List<Bounds> solids = Physics.Colliders()
                .Where(c => !c.isTrigger && !c.transform.IsChildOf(transform) && !transform.IsChildOf(c.transform))
                .Select(c => c.bounds).ToList();
            isGrounded = false;
            for (int axis = 0; axis < 3; axis++)
            {
                float d = motion[axis];
                Bounds me = bounds;
                foreach (Bounds other in solids)
                {
                    if (!Physics.Overlap(me, other, axis, skin))
                    {
                        continue;
                    }
                    if (d > 0f && me.max[axis] <= other.min[axis] + skin && me.max[axis] + d > other.min[axis])
                    {
                        d = Math.Max(0f, other.min[axis] - me.max[axis]);
                    }
                    else if (d < 0f && me.min[axis] >= other.max[axis] - skin && me.min[axis] + d < other.max[axis])
                    {
                        d = Math.Min(0f, other.max[axis] - me.min[axis]);
                    }
                }
                if (axis == 1 && motion.y < 0f && d > motion.y)
                {
                    isGrounded = true;
                }
                Vector3 position = transform.position;
                position[axis] += d;
                transform.position = position;
            }
        }
    }

    public static class Physics
    {
        internal static HashSet<(CharacterController mover, Collider trigger)> touching = new HashSet<(CharacterController, Collider)>();

        internal static IEnumerable<Collider> Colliders() =>
            Engine.objects.SelectMany(o => o.components).OfType<Collider>().Where(c => c.InScene).ToList();

        /// <summary>Whether two boxes overlap by more than skin on every axis but the one left out.</summary>
        internal static bool Overlap(Bounds a, Bounds b, int leftOut, float skin)
        {
            Vector3 aMin = a.min;
            Vector3 aMax = a.max;
            Vector3 bMin = b.min;
            Vector3 bMax = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (i != leftOut && (aMin[i] >= bMax[i] - skin || aMax[i] <= bMin[i] + skin))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing: each query here reads the transforms as it runs, whereas Unity needs this
        /// call to push moved transforms to physics.
        /// </summary>
        public static void SyncTransforms()
        {
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Count > 0;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Fill(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), results);

        /// <summary>
        /// The sphere is swept as the box grown by radius, so its square corners reach farther than
        /// Unity's round sweep.
        /// </summary>
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Fill(Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction), results);

        private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        /// <summary>
        /// Every collider whose box (grown by radius) the ray enters within maxDistance; as in Unity, a
        /// collider that already holds the origin is not hit.
        /// </summary>
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            direction = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && query == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                float near = float.NegativeInfinity;
                float far = float.PositiveInfinity;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(direction[i]) < 1e-8f)
                    {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i])
                        {
                            far = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / direction[i];
                    float t2 = (b.max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near >= 0f && near <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = near });
                }
            }
            return hits;
        }

        /// <summary>After the frame's Updates: controllers that start or stop overlapping a trigger.</summary>
        internal static void UpdateTriggers()
        {
            List<Collider> colliders = Colliders().ToList();
            List<(Collider, Bounds)> triggers = colliders.Where(c => c.isTrigger).Select(c => (c, c.bounds)).ToList();
            HashSet<(CharacterController, Collider)> now = new HashSet<(CharacterController, Collider)>();
            foreach (CharacterController mover in colliders.OfType<CharacterController>())
            {
                Bounds a = mover.bounds;
                foreach ((Collider trigger, Bounds b) in triggers)
                {
                    if (trigger.gameObject != mover.gameObject && Overlap(a, b, -1, 0f))
                    {
                        now.Add((mover, trigger));
                    }
                }
            }
            // Only controller and trigger pairs get messages, and only enter and exit; Unity also
            // sends OnTriggerStay each physics step, which this stub never does.
            foreach ((CharacterController mover, Collider trigger) in now.Where(p => !touching.Contains(p)))
            {
                Send(trigger, "OnTriggerEnter", mover);
                Send(mover, "OnTriggerEnter", trigger);
            }
            foreach ((CharacterController mover, Collider trigger) in touching.Where(p => !now.Contains(p) && p.mover && p.trigger))
            {
                Send(trigger, "OnTriggerExit", mover);
                Send(mover, "OnTriggerExit", trigger);
            }
            touching = now;
        }

        private static void Send(Collider to, string message, Collider other)
        {
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
            {
                Engine.Call(b, message, other);
            }
        }
    }
}
