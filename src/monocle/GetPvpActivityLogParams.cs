/*
 * Holds the success and failure callbacks for a PvP activity log request.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	public class GetPvpActivityLogParams
	{
		public Action<GetPvpActivityLogResponse> successCallback;
		public Action failureCallback;
	}
}
