/*
 * Shows tutorial content in response to signals. OnShowFtuePopup chooses the guide, an onboarding
 * hint or one step of a stepped sequence, and OnShowMissionConvoPopup shows a conversation
 * directly. A running conversation lives in currentConversation, currentLine and
 * conversationFinishedCallback, and OnConversationContinue advances it until control goes back
 * through the callback. Hint steps dispatch a signal so the view that owns the element can answer
 * through OnHighlightElementFound, which places the frame. Every show path calls HideAnyPopups
 * first, so only one kind of popup is visible at a time.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The tutorial overlay: conversation steps (backdrop, speakers and lines shown one at a
    /// time), hint steps (a speaker line next to a highlighted element that another view points
    /// out), the guide back to the main menu, and the hiding panel that blocks input.
    /// </summary>
    public class FtuePopupView : View
    {
        [SerializeField] private GameObject conversationPanel;
        [SerializeField] private Image backdropImage;
        [SerializeField] private FtueSpeakerImagePanel speakerLeftPanel;
        [SerializeField] private FtueSpeakerImagePanel speakerRightPanel;
        [SerializeField] private FtueSpeakerImagePanel speakerLeft2Panel;
        [SerializeField] private FtueSpeakerImagePanel speakerRight2Panel;
        [SerializeField] private FtueSpeakerNamePanel speakerNamePanel;
        [SerializeField] private TMP_Text conversationText;

        [SerializeField] private GameObject hintPanel;
        [SerializeField] private FtueSpeakerImagePanel hintSpeakerPanel;
        [SerializeField] private TMP_Text hintText;
        [SerializeField] private RectTransform highlightFrame;

        [SerializeField] private GameObject guideToMainMenuPanel;
        [SerializeField] private GameObject hidingPanel;

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        /// <summary>
        /// Carries the highlight step and a callback. A listening view calls that callback once it
        /// has the element; here the callback is always OnHighlightElementFound.
        /// </summary>
        [Inject]
        public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }

        /// <summary>
        /// The conversation on screen, or null when there is none. OnConversationContinue does
        /// nothing while it is null.
        /// </summary>
        private FtueSequenceStepConversation currentConversation;
        /// <summary>
        /// Index of the line on screen. ShowConversation sets it to 0, or to -1 for an empty
        /// conversation just before finishing it.
        /// </summary>
        private int currentLine;
        /// <summary>
        /// Runs once, only when the last line is passed. It is cleared before it runs, and
        /// HideAnyPopups drops it without running it.
        /// </summary>
        private Action conversationFinishedCallback;

        /// <summary>
        /// Activates the overlay with every popup closed and the input-blocking panel off.
        /// </summary>
        public void Init()
        {
            gameObject.SetActive(true);
            HideAnyPopups();
            ShowHidingPanel(false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A null sequence shows the guide back to the main menu; an onboarding rule shows its
        /// hint; otherwise the given step of a stepped sequence is shown, and reported used when
        /// a conversation ends (a hint step is used when the player taps the highlighted element).
        /// </summary>
        public void OnShowFtuePopup(ShowFtuePopupViewSignalParams signalParams)
        {
            // The object is activated before any early return, so an out-of-range step leaves the
            // overlay active with nothing shown in it.
            gameObject.SetActive(true);
            HideAnyPopups();

            // The order of checks matters: a null sequence wins over an onboarding rule, and an
            // onboarding rule wins over the step index, which is then never read.
            if (signalParams.ftueSequenceData == null)
            {
                SetActive(guideToMainMenuPanel, true);
                return;
            }

            if (signalParams.onboardingRuleToShow != null)
            {
                ShowHint(signalParams.onboardingRuleToShow.speaker, signalParams.onboardingRuleToShow.speakerLocText);
                return;
            }

            FtueSequenceDataStepped steppedSequence = signalParams.ftueSequenceData as FtueSequenceDataStepped;
            // A sequence that is not stepped, or an index outside 0 to Length-1, shows nothing.
            // For example, with 3 steps a sequenceStep of 3 returns here.
            if (steppedSequence == null || signalParams.sequenceStep < 0 || signalParams.sequenceStep >= steppedSequence.ftueSequenceSteps.Length)
            {
                return;
            }

            // The index is copied into a local, so the closure below reports exactly this step
            // when the conversation ends.
            int stepIndex = signalParams.sequenceStep;
            FtueSequenceStep step = steppedSequence.ftueSequenceSteps[stepIndex].ftueSequenceStep;

            FtueSequenceStepConversation conversation = step as FtueSequenceStepConversation;
            if (conversation != null)
            {
                // The step is reported used only through this callback, so a conversation cut
                // short by HideAnyPopups is never reported.
                ShowConversation(conversation, () => ftueManagerService.SequenceStepUsed(steppedSequence, stepIndex));
                return;
            }

            FtueSequenceStepHighlight highlight = step as FtueSequenceStepHighlight;
            if (highlight != null)
            {
                ShowHint(highlight.speaker, highlight.speakerLocText);
                // The hint text appears at once. The frame appears only if a listener answers the
                // dispatch, and nothing is reported used here.
                tellFtuePopupViewAboutHighlightElementSignal.Dispatch(highlight, OnHighlightElementFound);
            }
        }

        /// <summary>
        /// Runs the same conversation flow without a sequence; the caller's callback runs once the
        /// last line is passed.
        /// </summary>
        public void OnShowMissionConvoPopup(FtueSequenceStepConversation conversation, Action callback)
        {
            gameObject.SetActive(true);
            HideAnyPopups();
            ShowConversation(conversation, callback);
        }

        /// <summary>
        /// Hides every popup; a conversation in progress is dropped without its callback.
        /// </summary>
        public void HideAnyPopups()
        {
            // Both fields are cleared before the panels go off, so a later OnConversationContinue
            // returns at once instead of advancing a stale conversation.
            currentConversation = null;
            conversationFinishedCallback = null;
            SetActive(conversationPanel, false);
            SetActive(hintPanel, false);
            SetActive(guideToMainMenuPanel, false);
            if (highlightFrame != null)
            {
                highlightFrame.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Showing also activates this view's object, so the panel can appear even after Hide.
        /// Hiding only turns the panel off and leaves the view active.
        /// </summary>
        public void ShowHidingPanel(bool show)
        {
            if (show)
            {
                gameObject.SetActive(true);
            }
            SetActive(hidingPanel, show);
        }

        /// <summary>
        /// Continue button of the conversation: next line, or the end of the conversation.
        /// </summary>
        public void OnConversationContinue()
        {
            if (currentConversation == null)
            {
                return;
            }

            // Example with 3 lines: currentLine goes 0, 1, 2, showing each line, and the third
            // continue makes it 3, which ends the conversation.
            currentLine++;
            if (currentConversation.conversationLines != null && currentLine < currentConversation.conversationLines.Length)
            {
                ShowConversationLine();
                return;
            }

            // The callback is copied to a local and the state is cleared before it runs. This lets
            // the callback start a new conversation without that conversation being wiped right
            // after.
            Action callback = conversationFinishedCallback;
            currentConversation = null;
            conversationFinishedCallback = null;
            SetActive(conversationPanel, false);
            if (callback != null)
            {
                callback();
            }
        }

        private void ShowConversation(FtueSequenceStepConversation conversation, Action callback)
        {
            currentConversation = conversation;
            conversationFinishedCallback = callback;
            currentLine = 0;

            // A null or empty line list never opens the panel, but the callback still runs at once
            // through OnConversationContinue.
            if (conversation.conversationLines == null || conversation.conversationLines.Length == 0)
            {
                // Nothing to say: the conversation is over at once.
                currentLine = -1;
                OnConversationContinue();
                return;
            }

            SetActive(conversationPanel, true);
            if (backdropImage != null)
            {
                backdropImage.sprite = conversation.backdrop;
                // Without a backdrop the image object is turned off, so no empty image is drawn.
                backdropImage.gameObject.SetActive(conversation.backdrop != null);
            }
            // All four slots get this conversation's speakers before the first line.
            // ShowConversationLine then only highlights or dims them.
            SetSpeaker(speakerLeftPanel, conversation.speakerLeft);
            SetSpeaker(speakerRightPanel, conversation.speakerRight);
            SetSpeaker(speakerLeft2Panel, conversation.speakerLeft2);
            SetSpeaker(speakerRight2Panel, conversation.speakerRight2);
            ShowConversationLine();
        }

        /// <summary>
        /// Shows the current line: the speaking side is highlighted and named, the others dimmed.
        /// </summary>
        private void ShowConversationLine()
        {
            // currentLine is within range here, because both callers check it against
            // conversationLines first.
            FtueStepConversationLines line = currentConversation.conversationLines[currentLine];

            // A side outside the four cases leaves speaker null, which hides the name panel and
            // dims every portrait.
            FtueSpeaker speaker = null;
            switch (line.speakerSide)
            {
                case FtueStepConversationLines.SpeakerSides.Left: speaker = currentConversation.speakerLeft; break;
                case FtueStepConversationLines.SpeakerSides.Right: speaker = currentConversation.speakerRight; break;
                case FtueStepConversationLines.SpeakerSides.Left2: speaker = currentConversation.speakerLeft2; break;
                case FtueStepConversationLines.SpeakerSides.Right2: speaker = currentConversation.speakerRight2; break;
            }

            HighlightSpeaker(speakerLeftPanel, line.speakerSide == FtueStepConversationLines.SpeakerSides.Left);
            HighlightSpeaker(speakerRightPanel, line.speakerSide == FtueStepConversationLines.SpeakerSides.Right);
            HighlightSpeaker(speakerLeft2Panel, line.speakerSide == FtueStepConversationLines.SpeakerSides.Left2);
            HighlightSpeaker(speakerRight2Panel, line.speakerSide == FtueStepConversationLines.SpeakerSides.Right2);

            if (speakerNamePanel != null)
            {
                speakerNamePanel.SetSpeaker(speaker);
                speakerNamePanel.Show(speaker != null);
            }
            if (conversationText != null)
            {
                conversationText.text = LocalizationManager.GetInstance().GetString(line.locString);
            }
        }

        private void ShowHint(FtueSpeaker speaker, string locText)
        {
            SetActive(hintPanel, true);
            if (hintSpeakerPanel != null)
            {
                hintSpeakerPanel.SetSpeaker(speaker);
                hintSpeakerPanel.Highlight();
            }
            if (hintText != null)
            {
                // A null or empty key gives empty text without a lookup.
                hintText.text = string.IsNullOrEmpty(locText) ? string.Empty : LocalizationManager.GetInstance().GetString(locText);
            }
        }

        /// <summary>
        /// A view has pointed out the element to highlight: the frame is put over it.
        /// </summary>
        private void OnHighlightElementFound(FtueSequenceStepHighlight highlight)
        {
            // With no frame or no target element, nothing is placed and the frame stays hidden
            // from HideAnyPopups.
            if (highlightFrame == null || highlight.element == null)
            {
                return;
            }
            highlightFrame.gameObject.SetActive(true);
            // The frame takes the element's world position and its rect width and height as
            // sizeDelta. sizeDelta equals the drawn size only when the frame's anchors meet at one
            // point.
            highlightFrame.position = highlight.element.position;
            highlightFrame.sizeDelta = new Vector2(highlight.element.rect.width, highlight.element.rect.height);
        }

        private static void SetSpeaker(FtueSpeakerImagePanel panel, FtueSpeaker speaker)
        {
            if (panel != null)
            {
                panel.SetSpeaker(speaker);
            }
        }

        private static void HighlightSpeaker(FtueSpeakerImagePanel panel, bool speaking)
        {
            if (panel == null)
            {
                return;
            }
            if (speaking)
            {
                panel.Highlight();
            }
            else
            {
                panel.Dim();
            }
        }

        /// <summary>
        /// Skips unassigned references instead of throwing.
        /// </summary>
        private static void SetActive(GameObject go, bool active)
        {
            if (go != null)
            {
                go.SetActive(active);
            }
        }
    }
}
