using UnityEngine;
using System.Collections;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    // Now this script will only manage the start and stop of the reels
    [RequireComponent(typeof(Animator))]
    public class RewardRoomOrg : MonoBehaviour
    {
        // All the related logics must be decoupled 
        // to manage them with a state machine flow_Controller
        [SerializeField]
        private Animator flowController;

        // this entity will help to know when the reels are near to stop
        // and more..
        [SerializeField]
        private RewardDiskOrg[] diskAnimators;

        [SerializeField]
        private GameObject splashEffectObject;

        [SerializeField]
        private AudioClip rewardRoomAudioClip;

        public RewardCardDisplayOrg rewardCardDisplayOrg;

        [SerializeField]
        float delayBeforeStart = 1.0f;  // 0.35 being a reasonable delay that resolves some issues with transitioning between scenes.

        private bool isReadyToDisplayRewards;

        // control the space bar for button to skip on this scene
        public bool skipTriggered;

        // To control if the splash effect for the center node is animating.
        private static bool splashEffectAnimating = false;

        /// <summary>
        /// Every disk reports when it stops spinning; only the first report starts the splash,
        /// guarded by splashEffectAnimating.
        /// </summary>
        void Awake()
        {
            // subscribe on events
            foreach (RewardDiskOrg slot in diskAnimators)
            {
                slot.finishSpinningCallback += AnimateSplashEffect;
            }
        }

        /// <summary>
        /// Unsubscribes so destroyed disks keep no callback into this object.
        /// </summary>
        void OnDestroy()
        {
            foreach (RewardDiskOrg slot in diskAnimators)
            {
                slot.finishSpinningCallback -= AnimateSplashEffect;
            }
        }

        // to control the "mode 2" that is just with the space bar button
        // and if is playing, stops it and so on...
        void Update()
        {
            // skipTriggered is set from outside; it is cleared inside FastForwardAnimations so the
            // skip runs only once.
            if (skipTriggered)
            {
                FastForwardAnimations();
            }
        }

        public void Initialize()
        {
            Reset();
        }

        // restore all animator, transforms, etc...
        public void Reset()
        {
            skipTriggered = false;

            // reset all objects state for the reset transitions
            flowController.SetTrigger("Reset");

            foreach (RewardDiskOrg slot in diskAnimators)
            {
                slot.gameObject.SetActive(true);
                // Resetting leaves a disk in its fast-forward state, so Start is triggered right
                // after to return it to the idle spin-ready state.
                slot.controller.SetTrigger("Reset");

                // A fast forward is inside the reset state, so go back is needed!
                slot.controller.SetTrigger("Start");
            }

            isReadyToDisplayRewards = false;

            splashEffectAnimating = false;

            rewardCardDisplayOrg.SetState(RewardCardDisplayOrg.RewardCardDisplayState.Off);

            PrepareSplashEffect();
        }

        public void StartRewardPresentation()
        {
            if (flowController != null)
            {
                StartCoroutine(ExecuteFlow());
            }
        }

        // for any problems that the use have during the animation phase
        // like a request that still not arrive and more...
        protected void FastForwardAnimations()
        {
            Debug.Log("FastForwardAnimations +++");

            skipTriggered = false;

            // stop all animations from;
            flowController.SetTrigger("Skip");

            foreach (RewardDiskOrg slot in diskAnimators)
            {
                // Hidden disks will not report finishing, so readiness is set directly below
                // instead of waiting for the splash.
                slot.gameObject.SetActive(false);
            }
            // They're not animating anymore, so we need to let the view controller 
            // know if these animations has finished.

            isReadyToDisplayRewards = true;
        }

        private IEnumerator ExecuteFlow()
        {
            AudioManager.GetInstance().PlayOneShotClip(rewardRoomAudioClip);

            // this deley resolve some problems with instantaneous transition.
            yield return new WaitForSeconds(delayBeforeStart);

            flowController.SetTrigger("Play");
        }

        /// <summary>
        /// Rewards become displayable 1 s after the splash begins.
        /// </summary>
        public IEnumerator ReadyToDisplayRewards()
        {
            yield return new WaitForSeconds(1.0f);

            isReadyToDisplayRewards = true;
        }

        public bool IsReadyToDisplayRewards()
        {
            return isReadyToDisplayRewards;
        }

        // trigger function to start the spinning event of the reel
        public void StartSpinningDisk()
        {
            foreach (RewardDiskOrg slot in diskAnimators)
            {
                // Each flag is set only once and null disks are skipped.
                if (slot != null
                    && slot.controller != null
                    && !slot.controller.GetBool("Start"))
                {
                    slot.controller.SetBool("Start", true);
                }
            }
        }
        // function to let the reels know that they need to start the stopping
        public void StopSpinningDisk()
        {
            foreach (RewardDiskOrg slot in diskAnimators)
            {
                if (slot != null
                    && slot.controller != null
                    && !slot.controller.GetBool("Stop"))
                {
                    slot.controller.SetBool("Stop", true);
                }
            }
        }

        public void PrepareSplashEffect()
        {
            splashEffectObject.SetActive(false);
            splashEffectAnimating = false;
        }

        /// <summary>
        /// Returns early while a splash is already running; otherwise it starts the splash and
        /// schedules readiness even if the splash object is missing or already active.
        /// </summary>
        public void AnimateSplashEffect()
        {
            if (splashEffectAnimating)
            {
                return;
            }

            if (splashEffectObject != null && !splashEffectObject.activeInHierarchy)
            {
                splashEffectAnimating = true;
                splashEffectObject.SetActive(true);
            }

            StartCoroutine(ReadyToDisplayRewards());
        }
    }
}
