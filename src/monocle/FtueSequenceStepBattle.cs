/*
 * A battle step asset that names a mission and sets two display flags, and it never uses the popup
 * view.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [CreateAssetMenu(menuName = "Ftue/FtueSequenceStepBattle", fileName = "seqStepBattle.asset")]
  public class FtueSequenceStepBattle : FtueSequenceStep
  {
    public string missionId;
    public bool preventPlayerTag;
    public bool hideWaveAndEnvironmentData;

    //__________________________________________________________
    public override bool UsesFtuePopupView()
    {
      return false;
    }
  }
}
