using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Container of PvPView intialization parameters.
	/// </summary>
	public class PvPViewParams : IViewParams
	{
		/// <summary>
		/// Selects the 3D presentation of the PvP view.
		/// </summary>
		public bool use3DView;
	}
}
