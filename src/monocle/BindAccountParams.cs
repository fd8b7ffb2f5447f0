using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The account to bind and the callbacks for the three outcomes: bound, bound to another
	/// player already (with the token to rebind it and that player), or failed.
	/// </summary>
	public class BindAccountParams
	{
		public AuthRequest.AuthType authType;
		public string authCredentials;
		public string expectedID;

		public Action<AuthRequest.AuthType> successCallback;
		public Action<AuthRequest.AuthType, string, PlayerInfo> conflictCallback;
		public Action<ErrorResponse> failedCallback;
	}
}
