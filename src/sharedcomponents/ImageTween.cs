using UnityEngine.UI;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Tweens an image's alpha and scale along curves over duration seconds.
	/// </summary>
	public class ImageTween : GraphicTween<Image>
	{
	}
}
