// Stand-in for Unity's physics: box colliders, and ray casts against the enabled colliders of active objects
// on the layers of the mask. Nothing moves by physics.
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
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>
        /// Where the ray enters the collider, as a distance along it; a ray starting inside misses.
        /// </summary>
        internal abstract bool IntersectRay(Ray ray, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool IntersectRay(Ray ray, out float distance)
        {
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
                enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                exit = System.Math.Min(exit, System.Math.Max(t1, t2));
            }
            distance = enter;
            return enter >= 0f && enter <= exit;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            // UseGlobal follows Unity's default setting, which hits triggers.
            bool hitTriggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && !hitTriggers))
                {
                    continue;
                }
                if (collider.IntersectRay(ray, out float distance) && distance <= maxDistance
                    && (hitInfo.collider is null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance };
                }
            }
            return hitInfo.collider is not null;
        }
    }
}
