using TMPro;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Tweens a text's alpha and scale along curves over duration seconds.
	/// </summary>
	public class TextMeshProUGUITween : GraphicTween<TextMeshProUGUI>
	{
	}
}
