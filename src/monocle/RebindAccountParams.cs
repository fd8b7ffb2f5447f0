using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The rebind token from the conflicting bind, the player the account leaves (source) and the
	/// one it joins (target). successCallback gets whether the signed-in player changed and the
	/// account type that triggered the rebind.
	/// </summary>
	public class RebindAccountParams
	{
		public string rebindToken;
		public string sourceAccountID;
		public string targetAccountID;
		public AuthRequest.AuthType triggeringType;

		public Action<bool, AuthRequest.AuthType> successCallback;
		public Action<ErrorResponse> failedCallback;
	}
}
