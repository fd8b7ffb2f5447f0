using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools.admin
{
	/// <summary>
	/// The admin tool's main screen. On first show it loads the configuration, asks the admin to
	/// log in, then lists the players or guilds found by a search. Its panels (player details,
	/// guild details, inbox) do their admin requests through it; every request goes through
	/// ServerManager's Admin* calls.
	/// </summary>
	public class AT_MainView : View
	{
		[SerializeField] private AT_LoginOrg loginOrg;
		[SerializeField] private ConfigUtil config;
		[SerializeField] private AT_PlayerDetailsOrg playerDetails;
		[SerializeField] private AT_GuildDetailsOrg guildDetails;
		[SerializeField] private AT_InboxOrg inboxOrg;
		[SerializeField] private AT_InventoryPickerOrg inventoryPicker;
		[SerializeField] private AT_PlayerOrg playerProto;
		[SerializeField] private AT_GuildOrg guildProto;
		[SerializeField] private Transform resultsParent;
		[SerializeField] private TMP_InputField searchInput;
		[SerializeField] private GameObject busyPanel;

		public AT_SecondWarningOrg secondWarning;

		[Inject] public IServerService server { get; set; }
		[Inject] public ILocalConfigService localConfService { get; set; }
		[Inject] public CampaignsService campaignService { get; set; }
		[Inject] public CardDefinitionService cardDefinitionService { get; set; }
		[Inject] public StoreDefinitionService storeDefinitionService { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public LocalConfigurationLoadedSignal localConfLoadedSignal { get; set; }
		[Inject] public AT_SetupDataSignal setupDataSignal { get; set; }
		[Inject] public AT_SetupDataCompleteSignal setupDataCompleteSignal { get; set; }

		/// <summary>
		/// Localized item name to item (currency) name, for the inventory pickers; filled once the
		/// game configuration is loaded.
		/// </summary>
		public Dictionary<string, string> locToCurrency = new Dictionary<string, string>();

		private bool setupStarted;
		private readonly List<AT_PlayerOrg> playerRows = new List<AT_PlayerOrg>();
		private readonly List<AT_GuildOrg> guildRows = new List<AT_GuildOrg>();

		public void Init()
		{
			setupDataCompleteSignal.AddListener(OnSetupDataComplete);
		}

		/// <summary>
		/// The first show loads the local configuration, asks for the admin login, and loads the
		/// game configuration (whose download waits for the admin session).
		/// </summary>
		public void Show(bool show)
		{
			gameObject.SetActive(show);
			if (!show || setupStarted)
			{
				return;
			}

			setupStarted = true;
			localConfLoadedSignal.AddOnce(OnLocalConfigurationLoaded);
			setupDataSignal.Dispatch();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		private void OnLocalConfigurationLoaded()
		{
			string env = localConfService.conf.config.environment.ToString();
			loginOrg.Show(env, OnLoginEntered);
		}

		private void OnLoginEntered(KeyValuePair<string, string> login)
		{
			SetBusy(true);
			server.GetServerManager().AdminAuthenticate(login.Key, login.Value, response =>
			{
				SetBusy(false);
				Debug.LogFormat("[AT_MainView] Logged in as {0}", response.adminUserName);
			}, (httpError, errorResponse) =>
			{
				OnServerFinished(httpError, errorResponse);
				OnLocalConfigurationLoaded();
			});
		}

		private void OnSetupDataComplete()
		{
			locToCurrency = config.GetLongInventoryList();
		}

		/// <summary>
		/// Search button: players whose name matches the search text.
		/// </summary>
		public void OnSearchPlayers()
		{
			SearchPlayers(server.GetServerManager().AdminGetPlayersByName);
		}

		/// <summary>
		/// Search buttons: the player of the friend code, account id, or external id ("provider:id" or the id alone)
		/// in the search text.
		/// </summary>
		public void OnSearchPlayersByFriendCode()
		{
			SearchPlayers(server.GetServerManager().AdminGetPlayersByFriendCode);
		}

		public void OnSearchPlayersByAccountID()
		{
			SearchPlayers(server.GetServerManager().AdminGetPlayersByAccountID);
		}

		public void OnSearchPlayersByExternalID()
		{
			string[] external = searchInput.text.Split(new[] { ':' }, 2);
			if (external.Length == 2)
				SearchPlayers((id, ok, failed) => server.GetServerManager().AdminGetPlayersByExternalID(external[0], external[1], ok, failed));
			else
				SearchPlayers(server.GetServerManager().AdminGetPlayersByExternalID);
		}

		private void SearchPlayers(Action<string, Action<AdminPlayerSearchResponse>, jalvabex.prirovex.monocle.server.ServerManager.ErrorResponseHandler> search)
		{
			SetBusy(true);
			search(searchInput.text, response =>
			{
				OnServerFinished(null, null);
				UpdatePlayersDisplayed(response.results, true);
			}, OnServerFinished);
		}

		/// <summary>
		/// Ban button: bans the checked players that are not banned and lifts the ban of those that are.
		/// </summary>
		public void OnToggleBan()
		{
			SetBusy(true);
			server.GetServerManager().AdminToggleBan(playerRows.Where(r => r.check.isOn).ToDictionary(r => r.player.id, r => r.player.banned), response =>
			{
				OnServerFinished(null, null);
				UpdatePlayersDisplayed(response.results, false);
			}, OnServerFinished);
		}

		/// <summary>
		/// Inventory button: the item and quantity picked are added to each checked player (a negative quantity
		/// takes them).
		/// </summary>
		public void OnAdjustInventory()
		{
			List<AdminPlayerInfo> players = playerRows.Where(r => r.check.isOn).Select(r => r.player).ToList();
			inventoryPicker.Show(locToCurrency.Keys.OrderBy(k => k), picked =>
			{
				foreach (AdminPlayerInfo player in players)
				{
					SetBusy(true);
					server.GetServerManager().AdminAdjustPlayerInventory(player.id, locToCurrency[picked.Keys.First()], picked.Values.First(), response =>
					{
						OnServerFinished(null, null);
						UpdatePlayersDisplayed(response.results, false);
					}, OnServerFinished);
				}
			});
		}

		/// <summary>
		/// Search button: guilds whose name matches the search text.
		/// </summary>
		public void OnSearchGuilds()
		{
			SetBusy(true);
			server.GetServerManager().AdminGetGuildsByName(searchInput.text, response =>
			{
				OnServerFinished(null, null);
				UpdateGuildsDisplayed(response.results);
			}, OnServerFinished);
		}

		/// <summary>
		/// Inbox button: an inbox item for the checked players, or a global one when none is
		/// checked.
		/// </summary>
		public void OnSendInbox()
		{
			inboxOrg.Show(playerRows.Where(r => r.check.isOn).Select(r => r.player).ToList());
		}

		/// <summary>
		/// Ends a request: hides the busy panel and logs the error, if any.
		/// </summary>
		public void OnServerFinished(string httpError, ErrorResponse errorResponse)
		{
			SetBusy(false);
			if (httpError != null || errorResponse != null)
			{
				Debug.LogErrorFormat("[AT_MainView] Admin request failed: {0} {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err);
			}
		}

		/// <summary>
		/// Replaces the listed players; with bringForward the open details panel shows the first
		/// of them again, refreshed.
		/// </summary>
		public void UpdatePlayersDisplayed(List<AdminPlayerInfo> players, bool bringForward)
		{
			ClearRows();
			foreach (AdminPlayerInfo player in players)
			{
				AT_PlayerOrg row = Instantiate(playerProto, resultsParent);
				row.player = player;
				row.SetOnRightClick(() => ShowPlayerDetails(player, true));
				row.Populate();
				playerRows.Add(row);
			}

			if (bringForward && players.Count == 1)
			{
				ShowPlayerDetails(players[0], true);
			}
		}

		public void ResetGuildName(GuildInfo guild, Action<GuildInfo> callback)
		{
			SetBusy(true);
			server.GetServerManager().AdminResetGuildName(guild.id, response =>
			{
				OnServerFinished(null, null);
				callback(response.results.FirstOrDefault());
			}, OnServerFinished);
		}

		public void ResetGuildMotto(GuildInfo guild, Action<GuildInfo> callback)
		{
			SetBusy(true);
			server.GetServerManager().AdminResetGuildMotto(guild.id, response =>
			{
				OnServerFinished(null, null);
				callback(response.results.FirstOrDefault());
			}, OnServerFinished);
		}

		public void ResetPlayerName(AdminPlayerInfo player)
		{
			SetBusy(true);
			server.GetServerManager().AdminResetPlayerName(player.id, response =>
			{
				OnServerFinished(null, null);
				UpdatePlayersDisplayed(response.results, true);
			}, OnServerFinished);
		}

		public void UnlinkExternalIDs(AdminPlayerInfo player)
		{
			SetBusy(true);
			server.GetServerManager().AdminUnlinkAllExternalIDs(player.id, response =>
			{
				OnServerFinished(null, null);
				UpdatePlayersDisplayed(response.results, true);
			}, OnServerFinished);
		}

		public void UnlinkExternalID(AdminPlayerInfo player, string provider, string id, Action successCallback, Action failureCallback)
		{
			SetBusy(true);
			server.GetServerManager().AdminUnlinkExternalID(player.id, provider, id, response =>
			{
				OnServerFinished(null, null);
				UpdatePlayersDisplayed(response.results, true);
				successCallback();
			}, (httpError, errorResponse) =>
			{
				OnServerFinished(httpError, errorResponse);
				failureCallback();
			});
		}

		public void DeleteInboxItemFromPlayer(AdminPlayerInfo player, InboxItemInfo item)
		{
			SetBusy(true);
			server.GetServerManager().AdminDeletePersonalInboxItem(player.id, item.itemID, response =>
			{
				OnServerFinished(null, null);
			}, OnServerFinished);
		}

		public void ForceMissionProgress(string playerID, string missionID, Action<CompleteMissionResponse> successCallback, Action failureCallback)
		{
			SetBusy(true);
			server.GetServerManager().AdminForceMissionProgress(playerID, missionID, response =>
			{
				OnServerFinished(null, null);
				successCallback(response);
			}, (httpError, errorResponse) =>
			{
				OnServerFinished(httpError, errorResponse);
				failureCallback();
			});
		}

		/// <summary>
		/// Fetches the player's inbox, then opens the details panel on the player.
		/// </summary>
		private void ShowPlayerDetails(AdminPlayerInfo player, bool bringForward)
		{
			SetBusy(true);
			server.GetServerManager().AdminGetPlayerInboxItems(player.id, response =>
			{
				OnServerFinished(null, null);
				playerDetails.Populate(player, response.inboxItems ?? new List<InboxItemInfo>(), bringForward);
			}, OnServerFinished);
		}

		private void UpdateGuildsDisplayed(List<GuildInfo> guilds)
		{
			ClearRows();
			foreach (GuildInfo guild in guilds)
			{
				AT_GuildOrg row = Instantiate(guildProto, resultsParent);
				row.guild = guild;
				row.SetOnRightClick(() => guildDetails.Populate(guild));
				row.Populate();
				guildRows.Add(row);
			}
		}

		private void ClearRows()
		{
			playerRows.ForEach(r => Destroy(r.gameObject));
			playerRows.Clear();
			guildRows.ForEach(r => Destroy(r.gameObject));
			guildRows.Clear();
		}

		private void SetBusy(bool busy)
		{
			if (busyPanel != null)
			{
				busyPanel.SetActive(busy);
			}
		}
	}
}
