using UnityEngine;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Runs in edit mode too, so fog is turned off and layers are set while editing the scene.
    /// </summary>
    [ExecuteInEditMode]
    public class BattleEnvironmentOrg : MonoBehaviour
    {
        public Camera environmentCamera;

        /// <summary>
        /// Positions where party characters are to stand while a battle is active.
        /// </summary>
        public LocatorsOrg playerLocators;
        /// <summary>
        /// Positions where enemy characters are to stand while a battle is active.
        /// </summary>
        public LocatorsOrg enemyLocators;
        /// <summary>
        /// Camera focal point that is followed during the battle.
        /// </summary>
        public CameraLocatorOrg cameraLocatorOrg;
        /// <summary>
        /// The audio source for the ambient sounds of the field.
        /// </summary>
        public AudioSource ambientAudioSource;

        public void Awake ()
        {
            RenderSettings.fog = false;
        }

        public void Start()
        {
            Debug.LogFormat("[{0}] Conforming all set children of object \"{1}\" to Layer \"BattleEnvironment\".",  this.GetType().Name,  this.name);

            // Includes inactive children so objects enabled later are on layer 10 as well.
            Transform[] allTransforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform t in allTransforms)
            {
                t.gameObject.layer = 10;
            }
        }
    }
}
