using UnityEngine;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Resolves a bind conflict on the game server: the outside account leaves the source player
	/// for the target player. The signed-in player changes when the target is not the current
	/// player.
	/// </summary>
	public class RebindAccountCommand : Command
	{
		[Inject]
		public RebindAccountParams commandParams { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		public override void Execute()
		{
			Retain();

			serverService.GetServerManager().ReBindAccount(commandParams.rebindToken, commandParams.sourceAccountID, commandParams.targetAccountID,
				(BindAccountResponse resp) =>
				{
					bool changedAccounts = commandParams.targetAccountID != playerService.GetPlayerInfo().id;
					commandParams.successCallback(changedAccounts, commandParams.triggeringType);
					Release();
				},
				(string httpError, ErrorResponse errResp) =>
				{
					Debug.LogWarningFormat("[RebindAccountCommand] Rebinding {0} failed: {1}", commandParams.triggeringType, httpError);
					commandParams.failedCallback(errResp);
					Release();
				});
		}
	}
}
