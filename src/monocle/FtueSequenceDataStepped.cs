/*
 * Defines a sequence asset as an array of steps, each paired with the trigger that starts it.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [System.Serializable]
  public class FtueSequenceStepData
  {
    [SerializeField]
    public FtueSequenceStep ftueSequenceStep;
    [SerializeField]
    public FtueSequenceData.TriggerNames triggerToStart;
  }

  [CreateAssetMenu(menuName = "Ftue/FtueSequenceDataStepped", fileName = "stepSequence.asset")]
  public class FtueSequenceDataStepped : FtueSequenceData
  {
    [SerializeField]
    public FtueSequenceStepData[] ftueSequenceSteps;
  }
}
