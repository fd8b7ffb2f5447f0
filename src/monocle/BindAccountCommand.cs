using UnityEngine;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Asks the game server to bind an outside account to the signed-in player. A bind the server
	/// refuses because the account belongs to another player is reported as a conflict, with the
	/// rebind token and that player.
	/// </summary>
	public class BindAccountCommand : Command
	{
		[Inject]
		public BindAccountParams commandParams { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		public override void Execute()
		{
			Retain();

			serverService.GetServerManager().BindAccount(commandParams.authType, commandParams.authCredentials, commandParams.expectedID,
				(BindAccountResponse resp) =>
				{
					if (resp.succeeded)
					{
						commandParams.successCallback(commandParams.authType);
					}
					else
					{
						commandParams.conflictCallback(commandParams.authType, resp.reBindToken, resp.conflictingAccount);
					}
					Release();
				},
				(string httpError, ErrorResponse errResp) =>
				{
					Debug.LogWarningFormat("[BindAccountCommand] Binding {0} failed: {1}", commandParams.authType, httpError);
					commandParams.failedCallback(errResp);
					Release();
				});
		}
	}
}
