// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): the base of a camera
// image effect. Its material is a blank one made on first use and keeps the values the effect sets; the
// effect stays enabled and nothing is drawn.
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        private Material m_Material;

        protected virtual void Start()
        {
        }

        protected Material material
        {
            get
            {
                if (m_Material == null)
                {
                    // The Unity stand-in has no shaders; a blank material is made as the engine makes one.
                    m_Material = (Material)Activator.CreateInstance(typeof(Material), true);
                    m_Material.hideFlags = HideFlags.DontSave;
                }
                return m_Material;
            }
        }
    }
}
