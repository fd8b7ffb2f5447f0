using System;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Exactly one of the callbacks is called when the Facebook login ends.
	/// </summary>
	public class LogIntoFacebookParams
	{
		public Action successCallback;
		public Action failedCallback;
		public Action cancelledCallback;
	}
}
