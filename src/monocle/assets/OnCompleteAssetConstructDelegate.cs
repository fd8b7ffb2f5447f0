namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// Raised by an asset constructor with the controller of the character it built.
	/// </summary>
	public delegate void OnCompleteAssetConstructDelegate(ICharacterController controller);
}
