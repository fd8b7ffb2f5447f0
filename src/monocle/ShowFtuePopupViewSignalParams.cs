/*
 * Data-only payload holding sequence data, an onboarding rule, a trigger name and a step index.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowFtuePopupViewSignalParams
    {
        public FtueSequenceData ftueSequenceData;
        public FtueSequenceOnboardingRules onboardingRuleToShow;
        public FtueSequenceData.TriggerNames trigger;
        public int sequenceStep;
    }
}
