/*
 * A leaderboard popup that builds a pool of 25 player rows once, then on each Show fetches the
 * island PvP trophy leaderboard from the server and fills the rows. Rows with data are moved under
 * contentParent and unused rows are parked under disabledContentParent. A server-sync popup is
 * shown for the request and closed on both success and error. A separate panel shows the local
 * player's name, level, rank, trophies, title and guild.
 */
using System;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;

using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
	public class PvPLeaderboardPanelOrg : MonoBehaviour
	{
		[SerializeField] private TMP_Text rankLabel;
		[SerializeField] private TMP_Text nameLabel;
		[SerializeField] private TMP_Text levelLabel;
		[SerializeField] private TMP_Text guildLabel;
		[SerializeField] private TMP_Text titleLabel;
		[SerializeField] private PvPPlayerItemOrg playerInfo;
		[SerializeField] private TMP_Text trophyCountLabel;
		[SerializeField] Transform disabledContentParent;
		[SerializeField] Transform contentParent;
        [SerializeField] ScrollRect scrollRect;
		[SerializeField] PvPPlayerItemOrg pvpPlayerItemPrefab;

		private PvPViewPopups parentPvPViewPopups;
		/// <summary>
		/// Created in Awake and reused on every Show by repopulating and reparenting rows.
		/// </summary>
		private List<PvPPlayerItemOrg> pvpItemsList = new List<PvPPlayerItemOrg>();

		/// <summary>
		/// A 1-based rank taken from the list position; it keeps its previous value, zero at first,
		/// when the player is not among the returned entries.
		/// </summary>
		public long playerCurrentRank { get; set; }
		public long playerCurrentTrophyCount { get; set; }

		private void Awake()
		{
			//Remove fake items in the prefab if necessary
			for(int i = 0; i < contentParent.transform.childCount; i++){
				// Unity's Destroy takes effect at the end of the frame, so childCount stays steady
				// while this loop runs and each child is destroyed.
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}

			pvpItemsList.Clear();

			//Create a bunch of pvp items of the prefab
			for(int i = 0; i < 25; i++){
				// Rows start under disabledContentParent and move to contentParent only when data
				// arrives for them.
				PvPPlayerItemOrg playerItem = Instantiate(pvpPlayerItemPrefab, disabledContentParent);
				playerItem.transform.localScale = Vector3.one;

				//Add each pvp item in leaderboard
				pvpItemsList.Add(playerItem);
			}
		}

		public void Show(PvPViewPopups parentView)
		{
			parentPvPViewPopups = parentView;

			gameObject.SetActive(true);

			parentView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);

			//Clear the player panel
			playerInfo.Clear();

			parentView.showServerSyncPopupSignal.Dispatch(true);

			// The first callback handles success and the second handles an HTTP or server error.
			parentView.serverService.GetServerManager().GetIslandPvpTrophyLeaderboard((GetIslandPvpTrophyLeaderboardResponse response) =>
				{
					//Populate PvPPlayerItems (without "you" item)
					for(int index = 0; index < 25; index++)
					{
						// Entries past 25 are ignored; with fewer entries the leftover rows go
						// back under disabledContentParent.
						if(index < response.entries.Count)
						{
							IslandPvpTrophyLeaderboardEntryInfo playerInfo = response.entries[index];

							pvpItemsList[index].Populate(parentView, playerInfo);
							pvpItemsList[index].onInfoButtonPressed = OnInfoSelected;

							//Put this item in the right place (Panel)
							if(pvpItemsList[index].gameObject.transform.parent != contentParent)
							{
								pvpItemsList[index].gameObject.transform.SetParent(contentParent);
							}

							//If this is the player's item (Populate "you" item)
							if(playerInfo.playerInfo.id.Equals(parentView.playerService.GetPlayerID()))
							{
								playerCurrentRank = index + 1;
								playerCurrentTrophyCount = playerInfo.numTrophies;

								// The local name shadows the field, so this.playerInfo is needed
								// to reach the serialized "you" panel.
								this.playerInfo.Populate(parentPvPViewPopups, playerInfo);
							}
						}
						else
						{
							//If this is not a populated item (there are less than 25 entries)
							if(pvpItemsList[index].gameObject.transform.parent != disabledContentParent)
							{
								pvpItemsList[index].gameObject.transform.SetParent(disabledContentParent);
							}
						}
					}

					//Populate "You" item
					Populate();

					//Close the popup
					parentView.showServerSyncPopupSignal.Dispatch(false);
				},
				(string httpError, ErrorResponse errorResponse) =>
				{
					// On error only the sync popup closes; rows and labels keep their previous
					// contents.
					parentView.showServerSyncPopupSignal.Dispatch(false);
				});
        }

		/// <summary>
		/// Reads the rank and trophy count stored by the leaderboard callback, so it runs after the
		/// rows are filled.
		/// </summary>
		private void Populate()
		{
			nameLabel.text = parentPvPViewPopups.playerService.GetPlayerName();
			levelLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string>{" <color=#ffcc00>" + parentPvPViewPopups.playerService.GetPlayerLevel().ToString() + "</color>"});
			rankLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.RankShortFormWithValue", new List<string>{playerCurrentRank.ToString()});

			trophyCountLabel.text = playerCurrentTrophyCount.ToString();

			guildLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Guild");
			titleLabel.text = parentPvPViewPopups.playerService.GetPlayerTierName();

			GuildInfo guildInfo = parentPvPViewPopups.playerService.GetPlayerGuildInfo();
			if(guildInfo != null)
			{	
				// The guild name is appended to the localized prefix; with no guild only the
				// prefix shows.
				guildLabel.text += guildInfo.name;
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnCloseButton()
		{
			Hide();
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
			// Hides the panel and plays the close sound before the tutorial trigger is sent.
			parentPvPViewPopups.SendFtueManagerTrigger();
		}

		public void OnInfoSelected(jalvabex.prirovex.monocle.server.Requests.PlayerInfo player)
		{
			Debug.Log("OnInfoSelected:" + player.name);
			// Only the ID is sent, and the details popup is driven from it.
			parentPvPViewPopups.showPlayerDetailsPopupViewSignal.Dispatch(player.id);
		}
	}
}
