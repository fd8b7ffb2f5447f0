/*
 * Drives one row in a quest list. Populate takes the quest's definition and progress, chooses
 * which of the progress text, completed image, claim button and go button to show, and keeps the
 * owning QuestsView, whose services and signals the buttons later use. Update counts frame time
 * and, about once a second, redraws the event or reset countdown. For a recurring quest whose
 * reset has passed, that redraw fetches fresh progress from the view's player service and runs
 * Populate again. The claim and go handlers respect the tutorial gating, hide both buttons, then
 * dispatch a claim command or a deep-link navigation, while CompareTo orders rows for sorting.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class QuestItemOrg : MonoBehaviour, IComparable<QuestItemOrg>
    {
        [SerializeField]
        TMP_Text questDescLabel;
        [SerializeField]
        TMP_Text questProgressLabel;
        [SerializeField]
        Image highlightImage;
        [SerializeField]
        TMP_Text timeRemainingLabel;
        [SerializeField]
        Image completedImage;
        [SerializeField]
        TMP_Text questTitle = null;
        [SerializeField]
        GameObject selected = null;
        [SerializeField]
        GameObject unSelected = null;
        public Button claimButton;
        public Button goButton;
        /// <summary>
        /// Invoked with this row by OnQuestButton; while it is null, a press does nothing.
        /// </summary>
        public Action<QuestItemOrg> onButtonPressed;
        /// <summary>
        /// Read by DisplayRemainingTime, which leaves the countdown blank while this is null, and
        /// by OnGoButton for the analytics timestamp.
        /// </summary>
        public TimeService timeService;

        public bool isNew = true;
        /// <summary>
        /// ticker starts equal to TIME_OUT so the first Update draws the countdown at once rather
        /// than after a one-second wait.
        /// </summary>
        protected float ticker = 1f;
        protected float TIME_OUT = 1f;

        /// <summary>
        /// Set by Populate; the claim, go and reset paths reach services and signals through it, so
        /// Populate has to run before any of them.
        /// </summary>
        protected QuestsView parent;
        protected QuestDefinitionInfo questDefinitionInfo;
        protected QuestProgressInfo questProgressInfo;
        protected TimeSpan timeUntilNextUpdate;
        void Awake()
        {
        }
        // Update is called once per frame
        void Update()
        {
            // Elapsed time accumulates until it reaches TIME_OUT; resetting to zero rather than
            // subtracting discards the overshoot past one second.
            ticker += Time.deltaTime;
            if (ticker >= TIME_OUT)
            {
                DisplayRemainingTime();
                ticker = 0;
            }
        }
        public void Populate(QuestsView p, QuestDefinitionService questDefinitionService, QuestDefinitionInfo qdi, QuestProgressInfo qpi)
        {
            parent = p;

            if (timeRemainingLabel != null)
                timeRemainingLabel.text = string.Empty;

            questDefinitionInfo = qdi;
            questProgressInfo = qpi;
            // Both buttons start hidden, and the branches below turn on at most one of them for
            // the quest's current state.
            goButton.gameObject.SetActive(false);
            claimButton.gameObject.SetActive(false);

            questDescLabel.text = questDefinitionService.GetLocalizedDescription(qdi).ToUpper();
            questProgressLabel.text = string.Empty;

            // With either info missing, only the description shows and the progress label stays
            // blank.
            if (questProgressInfo != null && questDefinitionInfo != null)
            {
                // Quests with a trigger show counted progress; quests whose trigger type is None
                // only ever show the completed image and claim button.
                if (questDefinitionInfo.trigger.GetQuestTriggerType() != QuestTriggerType.None)
                {
                    // Default text, which stays only when progress is negative and the quest is
                    // neither claimed nor completed.
                    questProgressLabel.text = "NO PROGRESS";
                    questProgressLabel.enabled = true;
                    completedImage.gameObject.SetActive(false);
                    //this quest has been claimed
                    if (questProgressInfo.isClaimed)
                    {
                        questProgressLabel.text = "CLAIMED!";
                    }
                    //this quest is completed
                    else if (questProgressInfo.isCompleted)
                    {
                        // A completed, unclaimed quest swaps the text for the completed image, and
                        // the claim button is offered.
                        questProgressLabel.enabled = false;
                        completedImage.gameObject.SetActive(true);

                        if (questProgressInfo.isCompleted && !questProgressInfo.isClaimed)
                        {
                            //show the claim button
                            claimButton.gameObject.SetActive(true);
                        }

                    }
                    else if (questProgressInfo.progress >= 0)
                    //here the quest is not completed
                    {
                        // Shows progress against the completion target, each number formatted by
                        // FormatLargeNumberWithUnits and joined with " / ".
                        questProgressLabel.text = MonocleGameConstants.FormatLargeNumberWithUnits(questProgressInfo.progress) + " / " + MonocleGameConstants.FormatLargeNumberWithUnits(qdi.completedAt);
                        // The go button appears only when the quest names a deep-link target for
                        // OnGoButton to follow.
                        if (!string.IsNullOrEmpty(questDefinitionInfo.deepLinkTarget))
                        {
                            goButton.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // Negative progress keeps "NO PROGRESS" but still offers the go button
                        // when a target exists.
                        if (!string.IsNullOrEmpty(questDefinitionInfo.deepLinkTarget))
                        {
                            goButton.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    // For a triggerless quest, the completed image and claim button appear only
                    // once it is completed and not yet claimed; otherwise only the description
                    // shows.
                    completedImage.gameObject.SetActive(false);
                    if (questProgressInfo.isCompleted && !questProgressInfo.isClaimed)
                    {
                        questProgressLabel.enabled = false;
                        completedImage.gameObject.SetActive(true);
                        //show the claim button
                        claimButton.gameObject.SetActive(true);
                    }

                }
            }
        }
        /// <summary>
        /// A negative result sorts this row before other. The value starts at 1, so any case not
        /// matched below places this row after the other one.
        /// </summary>
        public int CompareTo(QuestItemOrg other)
        {
            var result = 1;
            // An other row that is missing or has no progress always sorts after this row.
            if (other == null || other.questProgressInfo == null)
            {
                result = -1;
            }
            else if (questProgressInfo != null)
            {
                // A completed row goes ahead of a row that is neither completed nor claimed; it
                // goes after one that is claimed but not completed, because 1 is kept.
                if (questProgressInfo.isCompleted)
                {
                    if (!other.questProgressInfo.isClaimed && !other.questProgressInfo.isCompleted)
                    {
                        result = -1;
                    }
                    if (other.questProgressInfo.isCompleted)
                    {
                        // Between two completed rows, reset periods are compared only when this
                        // one is RECURRING: 168 hours against 24 puts the 168-hour row first.
                        // Otherwise they tie.
                        if (questDefinitionInfo.GetQuestType() == QuestType.RECURRING)
                        {
                            //We want the longest reset to appear at the top
                            if (other.questDefinitionInfo.resetsEveryHours < questDefinitionInfo.resetsEveryHours)
                            {
                                result = -1;
                            }
                            else if (other.questDefinitionInfo.resetsEveryHours > questDefinitionInfo.resetsEveryHours)
                            {
                                result = 1;
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                }
                else if (questProgressInfo.isClaimed)
                {
                    // Claimed rows tie with other claimed rows and sort after every other state.
                    if (other.questProgressInfo.isClaimed)
                    {
                        result = 0;
                    }
                }
                else if (!other.questProgressInfo.isCompleted && !other.questProgressInfo.isClaimed)
                {
                    // Two open rows are ordered by lower sortIndex first, then by higher progress.
                    // With equal sortIndex and progress 7 against 3, the 7 row comes first. An
                    // open row facing a completed or claimed one keeps 1 and goes after it.
                    if (questDefinitionInfo.sortIndex > other.questDefinitionInfo.sortIndex)
                    {
                        result = 1;
                    }
                    else if (questDefinitionInfo.sortIndex < other.questDefinitionInfo.sortIndex)
                    {
                        result = -1;
                    }
                    else if (questProgressInfo.progress > other.questProgressInfo.progress)
                    {
                        result = -1;
                    }
                    else if (questProgressInfo.progress == other.questProgressInfo.progress)
                    {
                        result = 0;
                    }
                    else
                    {
                        result = 1;
                    }


                }
            }
            return result;
        }

        public QuestDefinitionInfo GetQuestInfo()
        {
            return questDefinitionInfo;
        }

        public void OnQuestButton()
        {
            if (onButtonPressed != null)
                onButtonPressed(this);
        }

        /// <summary>
        /// highlightImage must be assigned; the optional selected and unSelected objects are always
        /// set to opposite states.
        /// </summary>
        public void ShowHighlight(bool show)
        {
            highlightImage.gameObject.SetActive(show);

            if (selected != null)
                selected.gameObject.SetActive(show);

            if (unSelected != null)
                unSelected.gameObject.SetActive(!show);
        }
        //If time left, display the time untill next reset
        protected void DisplayRemainingTime()
        {
            if (timeRemainingLabel == null)
                return;
            // The label is cleared first, so any case below that writes nothing leaves it blank.
            timeRemainingLabel.text = string.Empty;
            if (timeService == null || questDefinitionInfo == null)
            {
                return;
            }

            switch (questDefinitionInfo.GetQuestType())
            {
                case QuestType.EVENT:
                    // Event quests count down to the event end, formatted as hours, minutes and
                    // seconds with no day field.
                    DateTime? localEnd = questDefinitionInfo.GetEventEnd();
                    if (localEnd != null)
                    {
                        TimeSpan timespan = timeService.GetTimeLeftTillNextReset((DateTime)localEnd);

                        timeRemainingLabel.text = "Time left: " + string.Format("{0:D1} h {1:D2} m {2:D2} s",
                                timespan.Hours,
                                timespan.Minutes,
                                timespan.Seconds);
                    }
                    break;
                case QuestType.DAY_OF_WEEK_RECURRING:
                    // Takes the smallest wait across the listed weekdays, which is the soonest
                    // reset; this branch runs only when more than one weekday is listed.
                    if (questDefinitionInfo.resetsOnWeekdays != null && questDefinitionInfo.resetsOnWeekdays.Count > 1)
                    {
                        TimeSpan timespan = questDefinitionInfo.resetsOnWeekdays.Min((day) => timeService.GetTimeLeftTillNextReset(resetAtDayOfWeek: day));

                        // When hours and minutes are both zero, only seconds are shown; otherwise
                        // days, hours and minutes are shown, e.g. 1 d 3 h 05 m.
                        if (timespan.Hours == 0 && timespan.Minutes == 0)
                        {
                            //if there is less than a minute left
                            timeRemainingLabel.text = "Time left until next reset: " + string.Format("{0:D2} s",
                                   timespan.Seconds);

                        }
                        else
                        {
                            timeRemainingLabel.text = "Time left until next reset: " + string.Format("{0:D1} d {1:D1} h {2:D2} m",
                                    timespan.Days, timespan.Hours,
                                    timespan.Minutes);
                        }
                    }
                    break;

                case QuestType.RECURRING:
                    if (questProgressInfo != null)
                    {
                        if (questProgressInfo.lastUpdatedDate != null)
                        {
                            // Counts down for unclaimed quests, and for claimed quests only when
                            // they have no trigger.
                            if (!questProgressInfo.isClaimed ||
                                (questProgressInfo.isClaimed && questDefinitionInfo.trigger.GetQuestTriggerType() == QuestTriggerType.None))
                            {
                                // Quests that reset every 24 hours get neither the reset check nor
                                // a countdown here.
                                if (questDefinitionInfo.resetsEveryHours != 24)
                                {
                                    // Once a reset since lastUpdatedDate has passed, progress is
                                    // reloaded from the player service and Populate re-evaluates
                                    // the labels and buttons. The label is then cleared again, so
                                    // the countdown reappears on the next tick.
                                    if (timeService.HasReset(questProgressInfo.lastUpdatedDate.Value, questDefinitionInfo.resetsEveryHours, questDefinitionInfo.resetsOnWeekdays))
                                    {
                                        questProgressInfo = parent.playerService.GetQuestProgressInfo(questDefinitionInfo.id);
                                        Populate(parent, parent.questDefinitionService, questDefinitionInfo, questProgressInfo);
                                        timeRemainingLabel.text = string.Empty;
                                    }
                                    else
                                    {
                                        // A period of zero or less gets no countdown.
                                        if (questDefinitionInfo.resetsEveryHours > 0)
                                        {
                                            TimeSpan timespan = timeService.GetTimeLeftTillNextReset(resetEveryHours: questDefinitionInfo.resetsEveryHours);

                                            // Under a minute left shows only seconds, e.g. "37 s".
                                            // Otherwise 3 hours 5 minutes shows "3 h 05 m" through
                                            // the D1 and D2 formats.
                                            if (timespan.Hours == 0 && timespan.Minutes == 0)
                                            {
                                                //if there is less than a minute left
                                                timeRemainingLabel.text = "Time left until next reset: " + string.Format("{0:D2} s",
                                                       timespan.Seconds);

                                            }
                                            else
                                            {
                                                timeRemainingLabel.text = "Time left until next reset: " + string.Format("{0:D1} h {1:D2} m",
                                                        timespan.Hours,
                                                        timespan.Minutes);
                                            }
                                        }

                                    }
                                }
                            }


                        }
                    }

                    break;
                default:
                    break;
            }


        }

		/// <summary>
		/// During the mandatory tutorial phase, a claim goes through only when the tutorial
		/// highlights the claim button and this row is first in the parent's list; any other press
		/// is ignored.
		/// </summary>
		public void OnClaimButton()
        {
            if (parent.ftueManagerService.IsInMandatoryFlowPhase())
            {
                FtueSequenceStepHighlight.HighlightElements currentHilightedElement = parent.ftueManagerService.GetHighlightedElement();
                if (currentHilightedElement != FtueSequenceStepHighlight.HighlightElements.QuestsView_ClaimButton)
                {
                    return;
                }
                if( !IsTopQuestItem() )
                {
                    return;
                }
            }


            Debug.Log("OnClaimButton");
            // The view is told of the claim, and both buttons are hidden so this row offers no
            // second press until it is populated again.
            parent.QuestWasClaimed( questDefinitionInfo );
            claimButton.gameObject.SetActive(false);
            goButton.gameObject.SetActive(false);

            ClaimQuestCommandParams signalParams = new ClaimQuestCommandParams();
            // The command is handed OnClaimQuestConfirmed as its callback, and that method
            // refreshes the whole parent view.
            signalParams.callback = OnClaimQuestConfirmed;
            signalParams.questInfo = questDefinitionInfo;
            parent.claimQuestCommandSignal.Dispatch( signalParams );
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Quest_Claim);

            // The tutorial step is reported only after the claim has been dispatched and the sound
            // played.
            if (parent.ftueManagerService.IsInMandatoryFlowPhase())
            {
                parent.ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.QuestsView_ClaimButton);
            }
        }

		/// <summary>
		/// Receives the claimed quest's id, refreshes the owning view and logs the id.
		/// </summary>
		protected void OnClaimQuestConfirmed( string questID ) {
            parent.Refresh();

            Debug.Log("Just claimed quest " + questID);
		}

		/// <summary>
		/// Uses the same tutorial gating as the claim, but here the tutorial step is reported
		/// before the navigation rather than after it.
		/// </summary>
		public void OnGoButton()
        {
            if (parent.ftueManagerService.IsInMandatoryFlowPhase())
            {
                FtueSequenceStepHighlight.HighlightElements currentHilightedElement = parent.ftueManagerService.GetHighlightedElement();
                if (currentHilightedElement != FtueSequenceStepHighlight.HighlightElements.QuestsView_GoCampaignButton)
                {
                    return;
                }
                if (!IsTopQuestItem())
                {
                    return;
                }
                parent.ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.QuestsView_GoCampaignButton);
            }

            Debug.Log("OnGoButton");
            claimButton.gameObject.SetActive(false);
            goButton.gameObject.SetActive(false);

            // The "pvp" target opens only at or above the level required by the PvP rules. Below
            // that level, a one-button popup shows the required level, passed as the parameter of
            // the localized body.
            if( questDefinitionInfo.deepLinkTarget.Equals( "pvp" ) ) {
                int pvpRequiredLevel = parent.pvpRulesService.GetRequiredPlayerLevel();
                if (parent.playerService.GetPlayerLevel() >= pvpRequiredLevel)
                {
                    parent.navigateDeepLinkSignal.Dispatch(questDefinitionInfo.deepLinkTarget, null);
                }
                else
                {
                    var popupInfo = new Panel1ChoiceInfo();
                    popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Main.NotAtRequiredLeveLTitle");
                    popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Main.NotAtRequiredLeveLBody", new List<string>() { pvpRequiredLevel.ToString() }  );
                    parent.showPopup1Signal.Dispatch(popupInfo);
                }
            }
            else if (questDefinitionInfo.deepLinkTarget.Equals("campaign"))
            {
                var navigationData = new CampaignViewParams();
                // campaignID in the trigger parameters may be a JSON array, whose first element is
                // used, or a single value converted with ToString. Without the key, the campaign
                // params are sent with no ID set.
                if (questDefinitionInfo.trigger.parameters.ContainsKey("campaignID"))
                {
                    var campaignIDJsonData = questDefinitionInfo.trigger.parameters["campaignID"] as LitJson.JsonData;
                    if (campaignIDJsonData != null && campaignIDJsonData.IsArray)
                    {
                        navigationData.campaignID = campaignIDJsonData[0].ToString();
                    }
                    else
                    {
                        navigationData.campaignID = questDefinitionInfo.trigger.parameters["campaignID"].ToString();
                    }
                }
                parent.navigateDeepLinkSignal.Dispatch(questDefinitionInfo.deepLinkTarget, navigationData);
            }
            else
            {
                parent.navigateDeepLinkSignal.Dispatch(questDefinitionInfo.deepLinkTarget, null);
            }

            // The array holds two slots per parameter, filled in pairs from each enumerated item
            // and the value looked up with it. Null lookups are written as "null", and the whole
            // array is joined with commas for analytics.
            var questParamsValue = new string[questDefinitionInfo.trigger.parameters.Count * 2];
            int i = 0;
            foreach (object param in questDefinitionInfo.trigger.parameters)
            {
                questParamsValue[i] = param.ToString();
                questParamsValue[i + 1] = questDefinitionInfo.trigger.parameters[param] == null ? "null" : questDefinitionInfo.trigger.parameters[param].ToString();
                i += 2;
            }

            // Records the navigation for analytics with empty success and error callbacks, so the
            // result of the call is ignored.
            ServerManager serverManager = parent.serverService.GetServerManager();
            serverManager.RecordAnalytics(
                "uiNavigation", timeService.s.time,
                new List<object> {
                    "uiNavigationSource", "questItemOrg",
                    "uiNavigationTarget", questDefinitionInfo.deepLinkTarget,
                    "uiNavigationParams", string.Join(",", questParamsValue),
                    "questID", questDefinitionInfo.id,
                    "questType", questDefinitionInfo.type
                },
                () => {}, (err, handler) => {}
            );
        }
        /// <summary>
        /// True when the parent lists this row at index 0; only the tutorial gating in the two
        /// button handlers uses it.
        /// </summary>
        private bool IsTopQuestItem()
        {
            return parent.GetIndexOfQuestItem( this ) == 0;
        }
    }

}
