// Part of the stand-in for the Unity engine: colliders and ray casts against box colliders (no physics simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        // Distance along the ray to where it enters this collider, or false; a ray starting inside does not hit.
        internal virtual bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            // In the box's local space the ray keeps its parameter t, which is the world distance.
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float min = center[i] - size[i] / 2, max = center[i] + size[i] / 2;
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min || o[i] > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i];
                if (t1 > t2)
                {
                    float t = t1; t1 = t2; t2 = t;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Mathf.Min(far, t2);
            }
            if (axis < 0 || near > far || near < 0 || near > maxDistance)
            {
                return false;
            }
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            hit.point = ray.GetPoint(near);
            hit.distance = near;
            hit.normal = (transform.rotation * n).normalized;
            hit.collider = this;
            return true;
        }
    }

    // Never hit by ray casts: a collider that must be hit carries a BoxCollider beside it.
    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Hits on enabled colliders of active objects in the mask, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (c.enabled && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0
                    && c.Raycast(ray, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
    }
}
