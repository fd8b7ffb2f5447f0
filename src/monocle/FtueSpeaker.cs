/*
 * A speaker asset that pairs a portrait sprite with a localized name key.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [CreateAssetMenu(menuName = "Ftue/FtueSpeaker", fileName = "speaker.asset")]
  public class FtueSpeaker : ScriptableObject
  {
    public Sprite image;
    public string nameLoc;

    public bool HasImage()
    {
      // Unity's overloaded == operator also treats a destroyed sprite as null here.
      return image != null;
    }
  }

}
