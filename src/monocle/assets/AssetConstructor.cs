using System;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// Reports the construction of an asset: OnBeginDelegate when it starts, OnCompleteDelegate
	/// with the built character's controller when it ends.
	/// </summary>
	public class AssetConstructor {
		public event Action OnBeginDelegate;
		public event OnCompleteAssetConstructDelegate OnCompleteDelegate;

		public void Begin() {
			if (OnBeginDelegate != null) {
				OnBeginDelegate();
			}
		}

		public void Complete(ICharacterController controller) {
			if (OnCompleteDelegate != null) {
				OnCompleteDelegate(controller);
			}
		}
	}
}
