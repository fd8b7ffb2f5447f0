/*
 * Shows a debug overlay with the current FPS, a rolling 60-frame average, the current FTUE phase
 * details, and a stripes group that is visible only while the time service has a debug offset.
 * Init must run before the first Update, because Init creates the string builder that Update
 * writes into and seeds the sample buffer. After that, each frame Update takes one sample,
 * rebuilds the text and toggles the stripes.
 */
using System.Text;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using strange.extensions.mediation.impl;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    public class DebugPerformanceView : View
    {
        [Inject]
        public GameConfigurationService gameConfigurationService { get; set; }
        [Inject]
        public TimeService timeService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [SerializeField]
        private TMP_Text fpsCounter;
        [SerializeField]
        private GameObject stripesGroup;

        const int samplesSize = 60;
        private int sampleIndex;
        private int[] fpsSamples = new int[samplesSize];
        private StringBuilder fpsString;

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        void Update()
        {
            // The FPS is derived from the real frame time, so time scaling doesn't affect it, and
            // the cast truncates: 0.016 s gives 62.5, shown as 62.
            int currentFps = (int)(1 / Time.unscaledDeltaTime);
            // Setting the length to zero reuses the same builder every frame instead of allocating
            // a new one.
            fpsString.Length = 0;
            fpsString.Append(currentFps.ToString() + " FPS");

            //Average FPS
            fpsSamples[sampleIndex] = currentFps;
            sampleIndex++;
            // The samples form a ring buffer, so after 60 frames the oldest sample is overwritten.
            if (sampleIndex >= samplesSize)
            {
                sampleIndex = 0;
            }

            var averageFps = 0;
            for (int i = 0; i < samplesSize; i++)
            {
                averageFps += fpsSamples[i];
            }
            // This is integer division, so a sum of 3590 shows as 59.
            fpsString.Append(" AVG(" + (averageFps / samplesSize) + ")");

            fpsCounter.text = fpsString.ToString();
            if (this.ftueManagerService.IsInAnyPhase())
            {
                FtuePhase currentPhase = this.ftueManagerService.GetCurrentFtuePhase();
                string currentPhaseVersionId = this.ftueManagerService.GetCurrentFtuePhaseVersionId();
                FtueSequenceData currentSequenceData = this.ftueManagerService.GetCurrentFtueSequence();
                string ftueVariant = this.ftueManagerService.GetFtueVariant();
                string phaseName = (currentPhase != null) ? currentPhase.id : "null phase";
                string currentSequenceName = (currentSequenceData != null) ? currentSequenceData.name : "null sequence";
                if (this.fpsCounter != null)
                {
                    // The FTUE details are added to the text property, not the builder, so they
                    // don't count toward the builder's 32-character limit.
                    this.fpsCounter.text += " " + phaseName + " " + currentPhaseVersionId + " (" + currentSequenceName + ") variant(" + ftueVariant + ")";
                }
            }

            if (timeService.s.debugOffset != 0)
            {
                // The activeSelf checks mean SetActive is called only when the state actually
                // changes.
                if (!stripesGroup.activeSelf)
                    stripesGroup.SetActive(true);
            }
            else
            {
                if (stripesGroup.activeSelf)
                    stripesGroup.SetActive(false);
            }
        }

        public virtual void Init()
        {
            gameObject.SetActive(gameConfigurationService.IsDebugPanelEnabled());

            //Setup first samples to avoid weird peaks in the avg readings at the start
            for (int i = 0; i < samplesSize; i++)
            {
                // Each slot starts at 30 so that the unfilled slots don't pull the average toward
                // zero during the first 60 frames.
                fpsSamples[i] = 30;
            }
            sampleIndex = 0;

            // The maximum capacity is 32 characters, and appending past it throws, so the FPS and
            // average text must stay within that length.
            fpsString = new StringBuilder(32, 32);
        }
    }
}
