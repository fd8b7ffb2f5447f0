/*
 * Abstract base for sequence steps, where each subclass reports whether it uses the popup view.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [System.Serializable]
  public abstract class FtueSequenceStep : ScriptableObject, IFtueSequenceType
  {
    public abstract bool UsesFtuePopupView();
  }

}
