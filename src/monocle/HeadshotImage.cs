using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// A character headshot: the sprite drawn inside a mask, over a background and under a frame,
	/// optionally in greyscale (for cards the player does not own).
	/// </summary>
	public class HeadshotImage : Image
	{
		public Texture backgroundTexture;
		public Texture frameTexture;
		public Texture maskTexture;
		public bool greyscaleEnabled;
	}
}
