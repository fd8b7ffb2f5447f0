// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): the distortion
// helper keeps the values it is given on the material; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public static class ImageEffects
    {
        public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
        {
            material.SetFloat("_Angle", angle);
            material.SetFloat("_CenterX", center.x);
            material.SetFloat("_CenterY", center.y);
            material.SetFloat("_RadiusX", radius.x);
            material.SetFloat("_RadiusY", radius.y);
        }
    }
}
