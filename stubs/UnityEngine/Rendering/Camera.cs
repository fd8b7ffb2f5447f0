// Stand-in for Unity: UnityEngine.Camera (a 60-degree perspective camera over the whole screen; projections are
// computed, nothing is rendered).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float FieldOfView = 60f;
        const float NearClipPlane = 0.3f;

        // The first enabled camera on a live object tagged (or named) MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.gameObjects.ToArray())
                {
                    if (g.destroyed || !g.activeInHierarchy || (g.tag != "MainCamera" && g.name != "MainCamera")) continue;
                    Camera cam = g.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }

        // The texture being rendered into: the target texture (null for the screen).
        public RenderTexture activeTexture => targetTexture;

        static float TanHalfFov => (float)Math.Tan(FieldOfView * 0.5f * Math.PI / 180.0);
        static float Aspect => (float)Screen.width / Screen.height;

        // x, y in 0..1 across the view; z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = p.z * TanHalfFov;
            return new Vector3(0.5f + 0.5f * p.x / (h * Aspect), 0.5f + 0.5f * p.y / h, p.z);
        }

        // x, y in pixels; z the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float d = position.z;
            float vx = position.x / Screen.width * 2f - 1f;
            float vy = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(vx * TanHalfFov * Aspect * d, vy * TanHalfFov * d, d);
            return transform.position + transform.rotation * local;
        }

        // From the near plane through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
            return new Ray(origin, origin - transform.position);
        }
    }
}
