// Stand-in for Unity's physics: box colliders (a mesh collider is the box of its mesh bounds), and ray casts
// and box and capsule overlap checks against the enabled colliders of active objects on the layers of the mask.
// Shapes that only touch do not overlap. Nothing moves by physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>
        /// Where the ray enters the collider, as a distance along it, and the normal of the face it
        /// enters; a ray starting inside misses.
        /// </summary>
        internal abstract bool IntersectRay(Ray ray, out float distance, out Vector3 normal);

        /// <summary>
        /// The distance from a point to the collider's volume; zero inside.
        /// </summary>
        internal abstract float DistanceTo(Vector3 point);

        /// <summary>
        /// Whether the collider overlaps the box given by its centre and three half-size axes.
        /// </summary>
        internal abstract bool OverlapsBox(Vector3 boxCenter, Vector3[] boxAxes);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            // In the box's local space the ray stays a line with the same parameter.
            Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - center - origin;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float half = Axis(size, axis) * 0.5f;
                float o = Axis(origin, axis);
                float d = Axis(direction, axis);
                if (System.Math.Abs(d) < 1e-8f)
                {
                    if (System.Math.Abs(o) > half)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (-half - o) / d;
                float t2 = (half - o) / d;
                if (System.Math.Min(t1, t2) > enter)
                {
                    // The entered face looks back along the ray on this axis.
                    float back = d > 0f ? -1f : 1f;
                    normal = transform.rotation * (axis == 0 ? new Vector3(back, 0f, 0f) : (axis == 1 ? new Vector3(0f, back, 0f) : new Vector3(0f, 0f, back)));
                }
                enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                exit = System.Math.Min(exit, System.Math.Max(t1, t2));
            }
            distance = enter;
            return enter >= 0f && enter <= exit;
        }

        internal override float DistanceTo(Vector3 point)
        {
            GetBox(out Vector3 boxCenter, out Vector3[] axes);
            Vector3 offset = point - boxCenter;
            Vector3 outside = Vector3.zero;
            foreach (Vector3 axis in axes)
            {
                float half = axis.magnitude;
                if (half < 1e-8f)
                {
                    continue;
                }
                float along = Vector3.Dot(offset, axis) / half;
                float excess = System.Math.Abs(along) - half;
                if (excess > 0f)
                {
                    outside += axis / half * (along > 0f ? excess : -excess);
                }
            }
            return outside.magnitude;
        }

        internal override bool OverlapsBox(Vector3 boxCenter, Vector3[] boxAxes)
        {
            // Separating axis test: the faces of both boxes and the crossings of their edges.
            GetBox(out Vector3 ownCenter, out Vector3[] ownAxes);
            List<Vector3> candidates = new List<Vector3>(ownAxes);
            candidates.AddRange(boxAxes);
            foreach (Vector3 a in ownAxes)
            {
                foreach (Vector3 b in boxAxes)
                {
                    candidates.Add(Vector3.Cross(a, b));
                }
            }
            Vector3 between = boxCenter - ownCenter;
            foreach (Vector3 candidate in candidates)
            {
                if (candidate.sqrMagnitude < 1e-10f)
                {
                    continue;
                }
                Vector3 l = candidate.normalized;
                float reach = 0f;
                foreach (Vector3 axis in ownAxes)
                {
                    reach += System.Math.Abs(Vector3.Dot(axis, l));
                }
                foreach (Vector3 axis in boxAxes)
                {
                    reach += System.Math.Abs(Vector3.Dot(axis, l));
                }
                if (System.Math.Abs(Vector3.Dot(between, l)) >= reach - Physics.ContactTolerance)
                {
                    return false;
                }
            }
            return true;
        }

        private void GetBox(out Vector3 boxCenter, out Vector3[] axes)
        {
            boxCenter = transform.TransformPoint(center);
            axes = new[]
            {
                transform.TransformPoint(center + Vector3.right * (size.x * 0.5f)) - boxCenter,
                transform.TransformPoint(center + Vector3.up * (size.y * 0.5f)) - boxCenter,
                transform.TransformPoint(center + Vector3.forward * (size.z * 0.5f)) - boxCenter
            };
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
    }

    /// <summary>
    /// In this stub a mesh collider is only a BoxCollider, a unit box at the object's origin unless
    /// its size and center are set, and it ignores any mesh; in Unity, MeshCollider derives from
    /// Collider directly and collides with the shape of its mesh.
    /// </summary>
    public class MeshCollider : BoxCollider
    {
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        internal const float ContactTolerance = 1e-4f;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = CastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        /// <summary>
        /// Fills the buffer with the nearest hits and gives how many were written.
        /// </summary>
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // The hits come sorted nearest first, and when the buffer is too short it keeps the
            // nearest ones; in Unity, the order of the results of RaycastNonAlloc is undefined.
            List<RaycastHit> hits = CastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
            int count = System.Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3[] axes = { orientation * Vector3.right * halfExtents.x, orientation * Vector3.up * halfExtents.y, orientation * Vector3.forward * halfExtents.z };
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                if (collider.OverlapsBox(center, axes))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                // The distance from the segment's points to a convex volume is convex along the
                // segment, so a ternary search finds its least value.
                float low = 0f, high = 1f;
                for (int i = 0; i < 60; i++)
                {
                    float a = low + (high - low) / 3f, b = high - (high - low) / 3f;
                    if (collider.DistanceTo(Vector3.Lerp(start, end, a)) <= collider.DistanceTo(Vector3.Lerp(start, end, b)))
                    {
                        high = b;
                    }
                    else
                    {
                        low = a;
                    }
                }
                if (collider.DistanceTo(Vector3.Lerp(start, end, (low + high) / 2f)) < radius - ContactTolerance)
                {
                    return true;
                }
            }
            return false;
        }

        private static List<RaycastHit> CastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                if (collider.IntersectRay(ray, out float distance, out Vector3 normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance, normal = normal });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // UseGlobal follows Unity's default setting, which hits triggers.
            bool hitTriggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && (!collider.isTrigger || hitTriggers))
                {
                    yield return collider;
                }
            }
        }
    }
}
