/*
 * Show stores the params, hides the summary and restarts the PresentRewards coroutine. That
 * coroutine fills RewardItemDisplayOrg, starts the room animation, waits frame by frame until both
 * are ready, and then plays the sequence. The display calls OnPresentationFinished at the end,
 * which fills and shows the summary. The rewards params and displayPopulated persist between
 * shows, and the finish and buy-again buttons both leave through the nav-back signal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Plays the rewards of a purchase or a claim: the reward room spins up, the rewards are shown
    /// one by one, then the summary lists them all. Finish closes the view; buy again runs the
    /// caller's buyAgainCallback.
    /// </summary>
    public class RewardRoomView : View, IGameComponent<RewardRoomViewParams>, HideableGameComponent
    {
        [SerializeField] private RewardRoomOrg rewardRoomOrg;
        [SerializeField] private RewardItemDisplayOrg rewardItemDisplayOrg;
        [SerializeField] private RewardSummaryOrg rewardSummaryOrg;
        [SerializeField] private Button skipButton;
        [SerializeField] private Button finishedButton;
        [SerializeField] private Button buyAgainButton;
        [SerializeField] private Transform ccyGroup;

        [Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }
        [Inject] public PlayerService playerService { get; set; }
        [Inject] public FtueManagerService ftueManagerService { get; set; }
        [Inject] public CardDefinitionService cardDefinitionService { get; set; }
        [Inject] public CardRulesService cardRulesService { get; set; }
        [Inject] public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }

        /// <summary>
        /// Params of the current presentation. Buy again and the summary read them later, so they
        /// stay the same object until the next Show.
        /// </summary>
        private RewardRoomViewParams rewards;
        /// <summary>
        /// Becomes true once a display has been filled, so every later PresentRewards resets the
        /// display first. The first run has nothing to reset.
        /// </summary>
        private bool displayPopulated;

        public void Show(RewardRoomViewParams viewParams)
        {
            rewards = viewParams;
            gameObject.SetActive(true);

            if (rewardSummaryOrg != null)
            {
                rewardSummaryOrg.gameObject.SetActive(false);
            }

            // Stopping first means a Show during a running presentation abandons the old wait loop
            // instead of running two at once.
            StopAllCoroutines();
            StartCoroutine(PresentRewards());
        }

        public void Hide()
        {
            // Coroutines stop before deactivation, so a hidden view leaves no wait loop pending.
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }

        /// <summary>
        /// Skips the reel animation.
        /// </summary>
        public void OnSkipButton()
        {
            rewardRoomOrg.skipTriggered = true;
        }

        public void OnFinishedButton()
        {
            navBackButtonTriggered.Dispatch(true);
        }

        public void OnBuyAgainButton()
        {
            // Without params or a callback the button does nothing at all, not even close.
            if (rewards != null && rewards.buyAgainCallback != null)
            {
                // The back signal is dispatched before the callback, so the close request is
                // issued first and the callback can then open a new flow.
                navBackButtonTriggered.Dispatch(true);
                rewards.buyAgainCallback();
            }
        }

        /// <summary>
        /// Loads the reward assets while the room plays, waits for both, then plays the rewards.
        /// </summary>
        private IEnumerator PresentRewards()
        {
            // StartCoroutine runs this body at once up to the first yield, so everything above the
            // wait loop happens inside Show.
            rewardRoomOrg.Initialize();

            // A previous presentation's items are cleared before the new rewards are prepared.
            if (displayPopulated)
            {
                rewardItemDisplayOrg.Reset();
            }

            // The display receives every service and button it needs, plus OnPresentationFinished
            // as its end callback.
            RewardItemDisplayOrgParams displayParams = new RewardItemDisplayOrgParams();
            displayParams.rewards = rewards;
            displayParams.rewardRoomOrg = rewardRoomOrg;
            displayParams.assetsMgtService = assetsMgtService;
            displayParams.playerService = playerService;
            displayParams.ftueManagerService = ftueManagerService;
            displayParams.skipButton = skipButton;
            displayParams.finishedButton = finishedButton;
            displayParams.buyAgainButton = buyAgainButton;
            displayParams.ccyGroup = ccyGroup;
            displayParams.presentationFinishedCallback = OnPresentationFinished;

            rewardItemDisplayOrg.Populate(displayParams);
            displayPopulated = true;
            // The button state is set after Populate, so only the skip button is visible while the
            // rewards play.
            ShowSkipOnly();
            rewardRoomOrg.StartRewardPresentation();

            // Checked once per frame. If either side never becomes ready, the loop keeps waiting
            // until Hide or a new Show stops it.
            while (!rewardItemDisplayOrg.AreAssetsReady() || !rewardRoomOrg.IsReadyToDisplayRewards())
            {
                yield return null;
            }

            rewardItemDisplayOrg.PlayRewardSequence();
        }

        /// <summary>
        /// While the rewards play only skip is offered; the display shows the end buttons.
        /// </summary>
        private void ShowSkipOnly()
        {
            if (skipButton != null) skipButton.gameObject.SetActive(true);
            if (finishedButton != null) finishedButton.gameObject.SetActive(false);
            if (buyAgainButton != null) buyAgainButton.gameObject.SetActive(false);
            if (ccyGroup != null) ccyGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// With no summary assigned, the presentation ends on the display alone.
        /// </summary>
        private void OnPresentationFinished()
        {
            if (rewardSummaryOrg == null)
            {
                return;
            }

            RewardSummaryOrgParams summaryParams = new RewardSummaryOrgParams();
            summaryParams.rewards = rewards;
            summaryParams.assetsMgtService = assetsMgtService;
            summaryParams.cardDefinitionService = cardDefinitionService;
            summaryParams.cardRulesService = cardRulesService;
            summaryParams.equipmentRulesService = equipmentRulesService;
            summaryParams.playerService = playerService;

            // The summary is activated before Populate, so its objects are active while it fills
            // them.
            rewardSummaryOrg.gameObject.SetActive(true);
            rewardSummaryOrg.Populate(summaryParams);
        }
    }
}
