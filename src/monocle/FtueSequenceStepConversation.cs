/*
 * A conversation step asset that holds a backdrop, up to four speakers and an array of lines,
 * where each line names the side whose speaker says it and a localization key.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [System.Serializable]
  public class FtueStepConversationLines
  {
    public enum SpeakerSides
    {
      NoSpeaker,
      Left,
      Right,
      Left2,
      Right2
    }

    public SpeakerSides speakerSide;
    public string locString;
  }


  [CreateAssetMenu(menuName = "Ftue/FtueSequenceStepConversation", fileName = "seqStepConversation.asset")]
  public class FtueSequenceStepConversation : FtueSequenceStep
  {
    public Sprite backdrop;

    public FtueSpeaker speakerLeft;
    public FtueSpeaker speakerRight;
    public FtueSpeaker speakerLeft2;
    public FtueSpeaker speakerRight2;

    [SerializeField]
    public FtueStepConversationLines[] conversationLines;

    //__________________________________________________________
    public override bool UsesFtuePopupView()
    {
      // Conversation steps are always shown through the popup view.
      return true;
    }
  }
}
