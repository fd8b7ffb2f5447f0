/*
 * Fills one guild-member row from a player record and an optional leaderboard entry: name, level
 * with points, localized role, time since last activity, and a strip of card carousel items
 * rebuilt under one container. The two population methods write the same labels and container but
 * differ in where the cards come from, how level and points are joined, and which action buttons
 * are visible. The button handlers pass the player record stored by the most recent population
 * call, which may be null, to whichever callback the owner assigned.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Guild member row for the org UI variant.
	/// Displays member name, level, points, role, last-online time and squad cards.
	/// </summary>
	public class GuildMemberItemOrg : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text nameLabel;

		[SerializeField]
		private TMP_Text levelLabel;

		[SerializeField]
		private TMP_Text roleLabel;

		[SerializeField]
		private TMP_Text lastOnlineLabel;

		[SerializeField]
		private Button removeButton;

		[SerializeField]
		private Button promoteButton;

		[SerializeField]
		private Button demoteButton;

		[SerializeField]
		private Button assignNewOwnerButton;

		[SerializeField]
		private Transform contentParent;

		[SerializeField]
		private CharacterCarouselItem characterCarouselItemPrefab;

		/// <summary>
		/// Assigned by the owner of the row; each is invoked by the matching On*Button method, and
		/// an unassigned one makes that button do nothing.
		/// </summary>
		public Action<PlayerInfo> onInfoButtonPressed;
		public Action<PlayerInfo> onPromoteButtonPressed;
		public Action<PlayerInfo> onDemoteButtonPressed;
		public Action<PlayerInfo> onRemoveButtonPressed;
		public Action<PlayerInfo> onAssignNewOwnerButtonPressed;

		/// <summary>
		/// Overwritten by every population call, even with null; a null player skips the label and
		/// card refresh, so the row keeps its earlier text while the buttons are still toggled.
		/// </summary>
		private PlayerInfo playerInfo;

		/// <summary>
		/// Populates the item from the player info, the leaderboard entry and the role.
		/// The remove, promote and demote buttons are shown according to the given flags.
		/// </summary>
		public void Populate(GuildView guildView, PlayerInfo pi, GuildMemberLeaderboardEntryInfo guildMember, string roleLocString, bool canBeRemoved, bool canBePromoted, bool canBeDemoted)
		{
			playerInfo = pi;

			if (playerInfo != null)
			{
				nameLabel.text = playerInfo.name;

				// Level + Points
				levelLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Level", new List<string>
				{
					playerInfo.level.ToString()
				});

				if (guildMember != null)
				{
					// The newline puts the points on a second line under the level; without a
					// leaderboard entry the points read as 0.
					levelLabel.text += "\n"
						+ LocalizationManager.GetInstance().GetString("kLang_Guild.Points", new List<string>
						{
							guildMember.score.ToString()
						});
				}
				else
				{
					levelLabel.text += "\n"
						+ LocalizationManager.GetInstance().GetString("kLang_Guild.Points", new List<string>
						{
							"0"
						});
				}

				// Display role
				roleLabel.text = LocalizationManager.GetInstance().GetString(roleLocString);

				// Last online
				if (playerInfo.lastActiveDate.HasValue)
				{
					TimeSpan timeSinceActive = DateTime.UtcNow - playerInfo.lastActiveDate.Value;
					// Clamps a last-active time that is later than the local clock; for example, 5
					// minutes ahead would otherwise format as "0d 0h -5m".
					if (timeSinceActive.TotalSeconds < 0d)
					{
						timeSinceActive = TimeSpan.Zero;
					}

					// Only the day, hour and minute parts are shown and seconds are dropped; for
					// example, 1 day 3 hours 20 minutes 45 seconds becomes "1d 3h 20m".
					string timeString = timeSinceActive.Days + "d " + timeSinceActive.Hours + "h " + timeSinceActive.Minutes + "m";
					lastOnlineLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.LastOnline", timeString);
				}
				else
				{
					lastOnlineLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.LastOnlineUnknown");
				}

				// Clear out existing children
				for (int i = 0; i < contentParent.childCount; i++)
				{
					// Unity defers Destroy to the end of the frame, so childCount stays the same
					// during this loop and the forward index reaches every old child.
					Destroy(contentParent.GetChild(i).gameObject);
				}

				// List the player's PvP squad cards in the carousel area.
				List<CardInfo> squadCards = pi.pvpSquad;
				// A null squad leaves the container empty after the clear above.
				if (squadCards != null)
				{
					for (int j = 0; j < squadCards.Count; j++)
					{
						CardInfo ciMember = squadCards[j];
						// Each card's state is built from its definition, its level derived from
						// XP and its equipment stat modifiers before a carousel item is spawned
						// for it.
						CardDefinitionInfo cdMember = guildView.cardDefinitionService.GetCardDefinition(ciMember.cardID);

						CardStateInfo cardStateInfo = new CardStateInfo();
						int levelVal = guildView.cardRulesService.GetLevelForXP(ciMember.xp);
						var statDict = guildView.equipmentRulesService.GetStatModifersFromEquipment(ciMember, cdMember.equipmentProgressionDefID);
						cardStateInfo.PopulateFromCardInfo(ciMember, cdMember, levelVal, statDict, string.Empty);

						// Items are parented to contentParent, so the next population call clears
						// them with the loop above.
						CharacterCarouselItem spawnedItem = Instantiate(characterCarouselItemPrefab, contentParent);
						spawnedItem.SetCardStateInfo(
							guildView.assetsMgtService,
							guildView.cardRulesService,
							guildView.equipmentRulesService,
							cdMember,
							cardStateInfo,
							0,
							false,
							false,
							false
							);
					}
				}
			}

			// Show or hide the action buttons based on canBeRemoved, canBePromoted, canBeDemoted
			removeButton.gameObject.SetActive(canBeRemoved);
			// Visibility comes only from the caller's flags and is applied even when the player
			// record is null.
			promoteButton.gameObject.SetActive(canBePromoted);
			demoteButton.gameObject.SetActive(canBeDemoted);

			// A normal member listing never shows the assign-new-owner button
			assignNewOwnerButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Populates the item in "assign new owner" mode.
		/// This version hides the remove/promote/demote buttons and shows only assignNewOwnerButton.
		/// </summary>
		public void PopulateForNewOwner(GuildView guildView, PlayerInfo pi, GuildMemberLeaderboardEntryInfo guildMember, string roleLocString)
		{
			// Mirrors Populate for the new-owner picker, with the differences noted on the lines
			// below.
			playerInfo = pi;
			if (playerInfo != null)
			{
				nameLabel.text = playerInfo.name;

				// Level + Points
				levelLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.Level", new List<string>
				{
					playerInfo.level.ToString()
				});

				if (guildMember != null)
				{
					// A space rather than a newline keeps level and points on one line in this
					// mode.
					levelLabel.text += " "
						+ LocalizationManager.GetInstance().GetString("kLang_Guild.Points", new List<string>
						{
							guildMember.score.ToString()
						});
				}
				else
				{
					levelLabel.text += " "
						+ LocalizationManager.GetInstance().GetString("kLang_Guild.Points", new List<string>
						{
							"0"
						});
				}

				// Role display
				roleLabel.text = LocalizationManager.GetInstance().GetString(roleLocString);

				// Last online
				if (playerInfo.lastActiveDate.HasValue)
				{
					TimeSpan timeSinceActive = DateTime.UtcNow - playerInfo.lastActiveDate.Value;
					// Uses the same day, hour and minute format as Populate.
					string timeString = timeSinceActive.Days + "d " + timeSinceActive.Hours + "h " + timeSinceActive.Minutes + "m";
					lastOnlineLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.LastOnline", timeString);
				}
				else
				{
					lastOnlineLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.LastOnlineUnknown");
				}

				// Clear children
				for (int i = 0; i < contentParent.childCount; i++)
				{
					Destroy(contentParent.GetChild(i).gameObject);
				}

				// Cards come from the leaderboard entry here instead of the player's PvP squad, so
				// a missing entry or card list leaves the container empty.
				if (guildMember != null && guildMember.cards != null)
				{
					for (int j = 0; j < guildMember.cards.Count; j++)
					{
						CardInfo ciMember = guildMember.cards[j];
						CardDefinitionInfo cdMember = guildView.cardDefinitionService.GetCardDefinition(ciMember.cardID);

						CardStateInfo cardStateInfo = new CardStateInfo();
						int levelVal = guildView.cardRulesService.GetLevelForXP(ciMember.xp);
						var statDict = guildView.equipmentRulesService.GetStatModifersFromEquipment(ciMember, cdMember.equipmentProgressionDefID);
						cardStateInfo.PopulateFromCardInfo(ciMember, cdMember, levelVal, statDict, string.Empty);

						CharacterCarouselItem spawnedItem = Instantiate(characterCarouselItemPrefab, contentParent);
						spawnedItem.SetCardStateInfo(
							guildView.assetsMgtService,
							guildView.cardRulesService,
							guildView.equipmentRulesService,
							cdMember,
							cardStateInfo,
							0,
							false,
							false,
							false
							);
					}
				}
			}

			// Hide all “normal” action buttons in this “assign new owner” mode
			removeButton.gameObject.SetActive(false);
			// Every action button is set explicitly, so a row reused after Populate does not keep
			// its remove, promote or demote buttons.
			promoteButton.gameObject.SetActive(false);
			demoteButton.gameObject.SetActive(false);

			// Show only assignNewOwnerButton
			assignNewOwnerButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Each handler forwards the stored player record, so it reports the player from the last
		/// population call rather than any later change to the labels.
		/// </summary>
		public void OnRemoveButton()
		{
			if (onRemoveButtonPressed != null)
			{
				onRemoveButtonPressed(playerInfo);
			}
		}

		public void OnPromoteButton()
		{
			if (onPromoteButtonPressed != null)
			{
				onPromoteButtonPressed(playerInfo);
			}
		}

		public void OnDemoteButton()
		{
			if (onDemoteButtonPressed != null)
			{
				onDemoteButtonPressed(playerInfo);
			}
		}

		public void OnAssignNewOwnerButton()
		{
			if (onAssignNewOwnerButtonPressed != null)
			{
				onAssignNewOwnerButtonPressed(playerInfo);
			}
		}

		public void OnInfoButton()
		{
			if (onInfoButtonPressed != null)
			{
				onInfoButtonPressed(playerInfo);
			}
		}
	}
}
