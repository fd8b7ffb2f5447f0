using System.Collections.Generic;
using strange.extensions.command.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Logs into Facebook with read permissions and answers exactly one of the params' callbacks.
	/// </summary>
	public class LogIntoFacebookCommand : Command
	{
		[Inject]
		public LogIntoFacebookParams commandParams { get; set; }

		public override void Execute()
		{
			Retain();

			Facebook.Unity.FB.LogInWithReadPermissions(new List<string> { "public_profile" }, (Facebook.Unity.ILoginResult result) =>
			{
				if (result.Cancelled)
				{
					commandParams.cancelledCallback();
				}
				else if (!string.IsNullOrEmpty(result.Error) || !Facebook.Unity.FB.IsLoggedIn)
				{
					commandParams.failedCallback();
				}
				else
				{
					commandParams.successCallback();
				}
				Release();
			});
		}
	}
}
