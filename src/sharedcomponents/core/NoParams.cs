namespace jalvabex.prirovex.sharedcomponents.core {
	/// <summary>
	/// View parameters for views that take none. NONE is the shared instance.
	/// </summary>
	public class NoParams : IViewParams {
		public static readonly NoParams NONE = new NoParams();
	}
}
