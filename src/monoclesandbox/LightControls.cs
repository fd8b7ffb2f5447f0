/*
 * Lets UI calls drive a sandbox lighting rig. A static mode chooses which of a directional light
 * and a point light is active. Setters store values that Update applies every frame; most are
 * fractions from 0 to 1 mapped onto rotation, pitch, position and ambient colour. Start caches the
 * rotation endpoints that Update interpolates between. CycleLightControlMode steps the mode and
 * writes its name to a text label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monoclesandbox
{
    public class LightControls : MonoBehaviour
    {
        #region Constants

        private const float maxLightIntensity = 2f;
        private const float maxLightRadius = 40f;

        #endregion

        #region Enums

        /// <summary>
        /// Flag values combine: Both equals Directional | Point, and Update tests each bit
        /// separately.
        /// </summary>
        [System.Flags]
        public enum LightControlMode
        {
            None = 0,
            Directional = 1,
            Point = 2,
            Both = 3
        }

        #endregion

        #region Private Fields

        [SerializeField]
        [Header("Directional Light Settings")]
        private Light directionalLight;
        [SerializeField]
        private Transform directionalLightAnchor;
        /// <summary>
        /// Fraction of a full turn about world Y; see Update for how it maps to an angle.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float directionalLightRotation;
        /// <summary>
        /// The default 0.44 tilts the light about 39.6 degrees, which is 0.44 of the 90-degree
        /// limit.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float directionalLightPitch = 0.44f;
        [SerializeField]
        [Range(0f, maxLightIntensity)]
        private float directionalLightIntensity = 1f;
        [SerializeField]
        private Color directionalLightColor = Color.white;

        [SerializeField]
        [Header("Point Light Settings")]
        private Light pointLight;
        [SerializeField]
        private Transform pointLightAnchor;
        [SerializeField]
        [Range(0f, 1f)]
        private float pointLightRotation;
        [SerializeField]
        [Range(0f, 1f)]
        private float pointLightDistance = 0.5f;
        [SerializeField]
        [Range(0f, 1f)]
        private float pointLightHeight = 0.5f;
        /// <summary>
        /// Local height the point light reaches when pointLightHeight is 1; pointLightDistanceLimit
        /// plays the same role along local Z.
        /// </summary>
        [SerializeField]
        private float pointLightHeightLimit = 10f;
        [SerializeField]
        private float pointLightDistanceLimit = 20f;
        [SerializeField]
        [Space]
        [Range(0f, maxLightRadius)]
        private float pointLightRadius = 0.5f;
        [SerializeField]
        [Range(0f, maxLightIntensity)]
        private float pointLightIntensity = 1f;
        [SerializeField]
        private Color pointLightColor = Color.white;

        [SerializeField]
        [Header("Ambient Light Settings")]
        private Color startAmbientColor = Color.black;
        /// <summary>
        /// Colour used when ambientLightColor is exactly 0.5. Lower values blend toward the start
        /// colour and higher values toward the end colour.
        /// </summary>
        [SerializeField]
        private Color defaultAmbientColor = new Color(0.171f, 0.201f, 0.264f);
        [SerializeField]
        private Color endAmbientColor = Color.white;

        [SerializeField]
        [Range(0f, 1f)]
        private float ambientLightColor = 0.5f;

        [SerializeField]
        [Header("Output")]
        private Text lightModeText;

        /// <summary>
        /// Order the cycle button walks through. It starts at None while the static mode begins as
        /// Directional, so the first press switches to None.
        /// </summary>
        private readonly LightControlMode[] lightControlCycleOrder = new LightControlMode[] { LightControlMode.None, LightControlMode.Point, LightControlMode.Both, LightControlMode.Directional };
        private Quaternion directionalLightPitchLimit;
        private Quaternion rotationHalfOne;
        private Quaternion rotationHalfTwo;

        /// <summary>
        /// Counts presses; Mathf.Repeat wraps it into the array.
        /// </summary>
        private int lightControlCycleOrderIndex = 0;
        
        #endregion

        #region Public Fields

        /// <summary>
        /// Static, so every LightControls instance reads and writes the same mode.
        /// </summary>
        public static LightControlMode lightControlMode = LightControlMode.Directional;

        #endregion

        #region Unity Methods

        private void Start()
        {
            // Ninety degrees about X: pitch 0 leaves the light level, and pitch 1 turns its
            // forward axis straight down in the anchor's frame.
            directionalLightPitchLimit = Quaternion.Euler(Vector3.right * 90f);

            rotationHalfOne = Quaternion.Euler(Vector3.up * 180f);
            // Slightly past 180 degrees so the second half slerps on the other way round,
            // giving a full 0..360 sweep instead of retracing the first half.
            rotationHalfTwo = Quaternion.Euler(Vector3.up * 180.1f);
        }

        /// <summary>
        /// Expects Start to have run and both lights and both anchors to be assigned.
        /// </summary>
        private void Update()
        {
            // A light is active only when its bit is set in the mode, so None turns both lights
            // off and Both turns both on.
            directionalLight.gameObject.SetActive((lightControlMode & LightControlMode.Directional) == LightControlMode.Directional);
            pointLight.gameObject.SetActive((lightControlMode & LightControlMode.Point) == LightControlMode.Point);

            // Directional Light
            if (directionalLight.isActiveAndEnabled)
            {
                // note: can't use built-in slerp because we need a value ping-pong around halfway, not over-halfway, as per transform.rotation
                if (directionalLightRotation < 0.5f)
                {
                    // Example: rotation 0.25 gives t = 0.5 toward 180 degrees, so the anchor faces
                    // 90 degrees.
                    directionalLightAnchor.rotation = Quaternion.Slerp(Quaternion.identity, rotationHalfOne, directionalLightRotation * 2f);
                }
                else
                {
                    // Example: rotation 0.75 gives t = 0.5 from 180.1 degrees back to identity.
                    // Slerp takes the short way round, which gives about 270 degrees, and a
                    // rotation of 1 returns to 0.
                    directionalLightAnchor.rotation = Quaternion.Slerp(rotationHalfTwo, Quaternion.identity, (directionalLightRotation * 2f) - 1f);
                }

                directionalLight.transform.localRotation = Quaternion.Slerp(Quaternion.identity, directionalLightPitchLimit, directionalLightPitch);
                directionalLight.intensity = directionalLightIntensity;
                directionalLight.color = directionalLightColor;
            }

            // Point Light
            if (pointLight.isActiveAndEnabled)
            {
                if (pointLightRotation < 0.5f)
                {
                    pointLightAnchor.rotation = Quaternion.Slerp(Quaternion.identity, rotationHalfOne, pointLightRotation * 2f);
                }
                else
                {
                    pointLightAnchor.rotation = Quaternion.Slerp(rotationHalfTwo, Quaternion.identity, (pointLightRotation * 2f) - 1f);
                }

                pointLight.range = pointLightRadius;
                var position1 = Mathf.Lerp(0.1f, pointLightHeightLimit, pointLightHeight); // using 0.1 because buggy camera angles at 0 make the camera flip out
                var position2 = Mathf.Lerp(0f, pointLightDistanceLimit, pointLightDistance);
                // With the defaults (0.5, 0.5, limits 10 and 20) the light sits at local (0, 5.05,
                // 10).
                var position = new Vector3(0f,
                                            position1,
                                            position2);
                pointLight.transform.localPosition = position;

                pointLight.intensity = pointLightIntensity;
                pointLight.color = pointLightColor;
            }

            // Ambient Light
            if (ambientLightColor >= 0.5f)
            {
                // Example: 0.75 gives Clamp01(0.5), halfway from the default colour to the end
                // colour; 1 gives the end colour.
                RenderSettings.ambientLight = Color.Lerp(defaultAmbientColor, endAmbientColor, Mathf.Clamp01(ambientLightColor * 2f - 1f));
            }
            else if (ambientLightColor < 0.5f)
            {
                // Example: 0.25 gives 0.5, halfway from the start colour to the default colour; 0
                // gives the start colour.
                RenderSettings.ambientLight = Color.Lerp(startAmbientColor, defaultAmbientColor, Mathf.Clamp01(ambientLightColor * 2f));
            }
        }

        #endregion

        #region Public Methods

        public void CycleLightControlMode()
        {
            // Post-increment makes the first press use index 0, and a count of 4 wraps back to
            // index 0.
            var index = Mathf.FloorToInt(Mathf.Repeat(lightControlCycleOrderIndex++, lightControlCycleOrder.Length));
            lightControlMode = lightControlCycleOrder[index];

            // The starting text matches the Directional case and is kept for any mode outside the
            // four named values.
            var lightModeString = "Directional\nLight";
            switch (lightControlMode)
            {
                case LightControlMode.None:
                    lightModeString = "None";
                    break;
                case LightControlMode.Both:
                    lightModeString = "Both";
                    break;
                case LightControlMode.Directional:
                    lightModeString = "Directional\nLight";
                    break;
                case LightControlMode.Point:
                    lightModeString = "Point\nLight";
                    break;
                default:
                    break;
            }

            var lightModeFormat = "<b>Cycle Lights</b>\n\n<size=11>Current Mode:\n\n<i>{0}</i></size>";
            // The string is rich-text markup, so the Text component needs rich text enabled to
            // show bold, size and italic instead of raw tags.
            lightModeText.text = string.Format(lightModeFormat, lightModeString);
        }

        public void SetAmbientLightColor(float value)
        {
            // Each setter only stores its value, and the scene changes on the next Update. Values
            // are not clamped here, so the 0 to 1 ranges hold only if the caller keeps them.
            ambientLightColor = value;
        }

        public void SetDirectionalLightRotation(float value)
        {
            directionalLightRotation = value;
        }

        public void SetDirectionalLightPitch(float value)
        {
            directionalLightPitch = value;
        }

        public void SetDirectionalLightIntensity(float value)
        {
            directionalLightIntensity = value;
        }

        public void SetPointLightRotation(float value)
        {
            pointLightRotation = value;
        }

        public void SetPointLightDistance(float value)
        {
            pointLightDistance = value;
        }

        public void SetPointLightHeight(float value)
        {
            pointLightHeight = value;
        }

        public void SetPointLightRadius(float value)
        {
            pointLightRadius = value;
        }

        public void SetPointLightIntensity(float value)
        {
            pointLightIntensity = value;
        }

        #endregion
    }
}
