/*
 * Gives the attached camera its own screen-sized render texture while the component is enabled,
 * and destroys that texture on disable or destroy. Awake must find the Camera first, because every
 * other method uses cameraTarget. It switches the component off when image effects are unsupported
 * or no Camera is present.
 */
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
	[RequireComponent (typeof (RenderTexture))]
	public class SetupRenderTexture : MonoBehaviour {

        private Camera cameraTarget;

        public SetupRenderTexture()
        {
        }

        protected void SetRenderTexture()
        {
            // Depth 0 means no depth buffer; the size is taken from the screen once per enable.
            cameraTarget.targetTexture = new RenderTexture( 
                Screen.width, 
                Screen.height, 
                0 );

            cameraTarget.targetTexture.name = "RewardRoom Transition Effect";
            cameraTarget.targetTexture.Create();
        }

	    private void ReleaseTexture()
	    {
	        if (cameraTarget.targetTexture != null)
            {
                RenderTexture renderTexture = cameraTarget.targetTexture;
                // The texture is detached first, so the later OnDestroy call after OnDisable finds
                // null and does nothing.
                cameraTarget.targetTexture = null;
				Destroy(renderTexture);
			}
		}

	    protected virtual void OnEnable()
	    {
	        SetRenderTexture();
	    }

	    protected virtual void OnPreRender()
	    {
	        cameraTarget.activeTexture.DiscardContents();
		}

	    protected virtual void OnDisable()
	    {
	        ReleaseTexture();
		}

	    protected virtual void OnDestroy()
	    {
	        ReleaseTexture();
		}

	    protected virtual void Awake()
	    {
            //If they don't support image effects then disable
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }

            cameraTarget = GetComponent<Camera>();

            //if the camera is null then disable or leave
            if (cameraTarget == null)
            {
                base.enabled = false;
                return;
            }
        }
    }
}
