// Stand-in for Unity: UnityEngine.RectTransformUtility (screen point to a rectangle's local point, computed).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Without a camera (an overlay canvas) world units are screen pixels; with one, the point is where the
        // camera's ray through the pixel meets the rectangle's plane. False when the ray misses the plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.back;
                float denom = Vector3.Dot(ray.direction, normal);
                if (denom > -1e-6f && denom < 1e-6f) return false;
                float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
                if (t < 0f) return false;
                world = ray.origin + ray.direction * t;
            }
            Vector3 local = Quaternion.Inverse(rect.rotation) * (world - rect.position);
            Vector3 s = rect.lossyScale;
            localPoint = new Vector2(s.x != 0f ? local.x / s.x : local.x, s.y != 0f ? local.y / s.y : local.y);
            return true;
        }
    }
}
