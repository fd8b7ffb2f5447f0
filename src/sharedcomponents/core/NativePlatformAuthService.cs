using System;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Signs the player in to the native platform; util answers the account questions.
	/// </summary>
	public class NativePlatformAuthService
	{
		public NativePlatformAuthUtil util { get; private set; }

		public NativePlatformAuthService()
		{
			util = new NativePlatformAuthUtil();
		}

		/// <summary>
		/// Calls successCallback with the platform credentials, or errorCallback when no account
		/// is signed in. interactive asks the platform to show its sign-in UI.
		/// </summary>
		public void Authenticate(Action<string> successCallback, Action<string> errorCallback, bool interactive)
		{
			util.FetchNativePlatformAuthCredentials(successCallback, errorCallback, interactive);
		}
	}
}
