// Stands in for Unity's colliders: a ray test against boxes and spheres (axis-aligned, in world units).
namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!Hit(ray, out d) || d > maxDistance) return false;
            hitInfo.point = ray.GetPoint(d); hitInfo.distance = d; hitInfo.collider = this;
            return true;
        }
        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool Hit(Ray ray, out float distance)
        {
            // The box stays aligned with the world axes whatever the transform's rotation, unlike
            // Unity, whose box collider turns with its object.
            Vector3 c = transform.TransformPoint(center), h = Vector3.Scale(size, transform.lossyScale) / 2;
            float near = float.MinValue, far = float.MaxValue;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                float dir = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                float lo = (i == 0 ? c.x : i == 1 ? c.y : c.z) - System.Math.Abs(i == 0 ? h.x : i == 1 ? h.y : h.z);
                float hi = lo + 2 * System.Math.Abs(i == 0 ? h.x : i == 1 ? h.y : h.z);
                if (System.Math.Abs(dir) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            if (near > far || far < 0) return false;
            distance = System.Math.Max(near, 0);
            return true;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override bool Hit(Ray ray, out float distance)
        {
            var s = transform.lossyScale;
            float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
            var oc = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
            distance = 0;
            if (disc < 0) return false;
            float sq = (float)System.Math.Sqrt(disc), t = -b - sq;
            if (t < 0) t = -b + sq;
            if (t < 0) return false;
            distance = t;
            return true;
        }
    }

    public sealed class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
    }
}
