// Stand-in for Unity's 3D physics queries (Collider, BoxCollider, Physics.Raycast/OverlapSphere,
// RaycastHit): boxes are axis-aligned, centre and size times the object's scale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Bounds(out Vector3 min, out Vector3 max)
        {
            var scale = transform.lossyScale;
            var c = transform.position + Vector3.Scale(scale, center);
            var half = Vector3.Scale(scale, size) / 2;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            min = c - half;
            max = c + half;
            return true;
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is set in this stub; Unity's RaycastHit also gives the hit point,
        /// normal and distance.
        /// </summary>
        public Collider collider;
    }

    public static class Physics
    {
        static IEnumerable<(Collider c, Vector3 min, Vector3 max)> Boxes(int layerMask)
        {
            foreach (var go in Engine.Scene.ToList())
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (var c in go.components.OfType<Collider>())
                        if (c.Bounds(out var min, out var max))
                            yield return (c, min, max);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            var best = float.MaxValue;
            foreach (var (c, min, max) in Boxes(layerMask))
            {
                float near = 0, far = maxDistance;
                bool inside = true, miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Get(origin, axis), v = Get(d, axis), lo = Get(min, axis), hi = Get(max, axis);
                    inside &= o >= lo && o <= hi;
                    if (Math.Abs(v) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                // A collider that holds the origin is not hit.
                if (miss || inside || near >= best) continue;
                best = near;
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Boxes(layerMask).Where(b =>
            {
                var nearest = new Vector3(Math.Clamp(position.x, b.min.x, b.max.x), Math.Clamp(position.y, b.min.y, b.max.y),
                    Math.Clamp(position.z, b.min.z, b.max.z));
                return (nearest - position).sqrMagnitude <= radius * radius;
            }).Select(b => b.c).ToArray();

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
