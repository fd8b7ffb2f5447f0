/*
 * Defines a sequence asset made of onboarding rules. Each rule pairs a speaker and localized text
 * with a highlighted element, a trigger that shows it and a panel position, and the asset also
 * holds one trigger that completes the whole sequence.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [System.Serializable]
  public class FtueSequenceOnboardingRules
  {
    [SerializeField]
    public FtueSpeaker speaker;
    [SerializeField]
    public string speakerLocText;
    [SerializeField]
    public Vector2 positionOffset;
    [SerializeField]
    public FtueSequenceStepHighlight.HighlightElements highlightElement;
    [SerializeField]
    public FtueSequenceData.TriggerNames triggerToShow;
    [SerializeField]
    public FtueSequenceData.SpeakerPanelPositions speakerPosition = FtueSequenceData.SpeakerPanelPositions.LowerLeft;
  }

  [CreateAssetMenu(menuName = "Ftue/FtueSequenceDataOnboarded", fileName = "guidedSequence.asset")]
  public class FtueSequenceDataOnboarded : FtueSequenceData
  {
    [SerializeField]
    public FtueSequenceOnboardingRules[] ftueSequenceOnboardingRules;

    /// <summary>
    /// Starts as Invalid until the asset sets it.
    /// </summary>
    [Header("Use unique trigger for this and try not to use Any Navigation Event")]
    [SerializeField]
    public FtueSequenceData.TriggerNames triggerToComplete = FtueSequenceData.TriggerNames.Invalid;
  }
}
