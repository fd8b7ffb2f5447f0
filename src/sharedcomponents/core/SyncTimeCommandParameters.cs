using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// One clock sample request. SuccessCallback gets the sync id and the offset in milliseconds
	/// to add to device UTC to get server time; FailedCallback gets the sync id and the error.
	/// </summary>
	public class SyncTimeCommandParameters
	{
		public string SyncID { get; set; }

		public Action<string, long> SuccessCallback { get; set; }

		public Action<string, string, ErrorResponse> FailedCallback { get; set; }
	}
}
