using System.Collections;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// A character being built; yield waitUntilComplete in a coroutine to wait for the build.
	/// </summary>
	public interface ICharacterAsset {
		IEnumerator waitUntilComplete { get; }
	}
}
