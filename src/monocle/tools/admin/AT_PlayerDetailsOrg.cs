/*
 * Drives the admin panel that shows one player's details. Populate stores the player and inbox,
 * sets the header text and button states, then opens the inventory tab. Each tab handler first
 * calls ClearDisplay. It then clones a prototype row for each item into the one shared list pane
 * and records the clone, so the next tab switch can destroy it. Row callbacks call into the main
 * view for server actions. Deleting an inbox item runs Populate again with that item filtered out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_PlayerDetailsOrg : MonoBehaviour
    {
        [SerializeField]
        GameObject dangerZone;

        [SerializeField]
        TextMeshProUGUI nameText;
        [SerializeField]
        TextMeshProUGUI internalIDText;
        [SerializeField]
        TextMeshProUGUI friendCodeText;
        [SerializeField]
        RectTransform inventoryListPane;
        [SerializeField]
        AT_PlayerInventoryOrg inventoryEntryProto;
        [SerializeField]
        AT_PlayerInboxOrg inboxEntryProto;
        [SerializeField]
        AT_MissionEntryOrg missionEntryProto;
        [SerializeField]
        AT_ExternalIDEntryOrg externalIDProto;
        [SerializeField]
        Button inboxButton;
        [SerializeField]
        Button guildButton;
        [SerializeField]
        AT_MainView view;
        [SerializeField]
        ConfigUtil config;
        [SerializeField]
        AT_Screen screen;
        [SerializeField]
        AT_ContextActionDetailOrg contextActionDetail;

        AdminPlayerInfo player;

        [SerializeField]
        List<AT_PlayerInventoryOrg> inventory = new List<AT_PlayerInventoryOrg>();
        [SerializeField]
        List<AT_PlayerInboxOrg> inboxEntries = new List<AT_PlayerInboxOrg>();
        [SerializeField]
        List<AT_MissionEntryOrg> missionEntries = new List<AT_MissionEntryOrg>();
        [SerializeField]
        List<AT_ExternalIDEntryOrg> externalIDs = new List<AT_ExternalIDEntryOrg>();

        List<InboxItemInfo> inbox;

        public void Populate(AdminPlayerInfo player, List<InboxItemInfo> inbox, bool bringForward = true)
        {
            this.player = player;
            gameObject.SetActive(true);
            if (bringForward)
            {
                screen.Activate();
            }
            nameText.SetText(player.name);
            internalIDText.SetText(player.id);
            friendCodeText.SetText(player.friendCode);
            // The guild button is enabled only when the player has a guild. The inbox button is
            // enabled only when the inbox list is non-null and holds at least one item.
            guildButton.interactable = player.guild != null;
            inboxButton.interactable = inbox != null && inbox.Any();
            // The inbox is stored here because OnInbox reads this field later. OnInventory, called
            // next, relies on player already being set.
            this.inbox = inbox;
            OnInventory();
		}

        public void OnClose()
        {
            screen.DeActivate();
			gameObject.SetActive(false);
        }

        public void OnGuild()
        {
            Debug.Log("Guild clicked for " + player.name);
        }

        public void OnInventory()
        {
            ClearDisplay();
            // The name built from an empty mission id is the prefix that every StartsWith test
            // compares against. Items with this prefix go to the mission-attempts tab and all
            // others go to the inventory tab.
            string missionPrefix = MonocleGameConstants.GetMissionAttemptName(string.Empty);
            player.inventory.ForEach(i =>
			{
				var info = i;
				if (!info.itemName.StartsWith(missionPrefix))
				{
					var entry = Instantiate(inventoryEntryProto);
					entry.gameObject.SetActive(true);
					// This finds the key in view.locToCurrency whose value equals the item name.
					// When no pair matches, FirstOrDefault returns a default pair with a null Key,
					// so the lookup falls through to config.GetString.
					string placeholder = view.locToCurrency.DefaultIfEmpty(new KeyValuePair<string, string>(string.Empty, string.Empty)).FirstOrDefault(kvp => kvp.Value.Equals(info.itemName)).Key;
					if (string.IsNullOrEmpty(placeholder))
					{
						placeholder = config.GetString(info.itemName);
					}
					entry.Populate(placeholder, info.itemQuantity, config.GetImageForInventoryItem(info.itemName));
					inventory.Add(entry);
					// SetParent keeps the world transform by default, which can change localScale,
					// so the next line sets the scale back to one.
					entry.transform.SetParent(inventoryListPane);
					entry.transform.localScale = Vector3.one;
				}
			});
        }

        public void OnMissionAttempts()
        {
			ClearDisplay();
			string missionPrefix = MonocleGameConstants.GetMissionAttemptName(string.Empty);
			player.inventory.ForEach(i =>
			{
				if (i.itemName.StartsWith(missionPrefix))
				{
					var entry = Instantiate(inventoryEntryProto);
					entry.gameObject.SetActive(true);
					// No sprite is passed here, so the row keeps the prototype's icon and shows
					// the raw item name.
					entry.Populate(i.itemName, i.itemQuantity);
					inventory.Add(entry);
					entry.transform.SetParent(inventoryListPane);
					entry.transform.localScale = Vector3.one;
				}
			});
        }

        public void OnMissionProgress()
        {
			ClearDisplay();
            // Rows are built for every mission in every campaign, not only for missions the player
            // has played.
            view.campaignService.GetCampaigns().ToList().ForEach(c =>
			{
                view.campaignService.GetAllMissions(c.id).ToList().ForEach(m =>
                {
					var mdi = m;
                    // A mission with no stored state gets a zero-star placeholder. Single throws
                    // if player.missions holds two states with the same id.
                    var state = player.missions.Where(s => s.missionDefID.Equals(mdi.id)).DefaultIfEmpty(new MissionStateInfo { missionDefID = mdi.id, stars = 0 }).Single();

                    var entry = Instantiate(missionEntryProto);
                    entry.gameObject.SetActive(true);

                    if(state == null)
					{
                        Debug.Log("State is null, this should not happen.");
					}
                    if(state.missionDefID == null)
					{
						Debug.Log("Mission def missing for mission");
					}
					if(config.getMissionName(state.missionDefID) == null)
					{
						Debug.Log("No name found for mission: " + state.missionDefID);
					}
                    
					// The row's button forces progress on the server, and the response's star
					// count updates only this row.
					entry.Populate(state, config.getMissionName(state.missionDefID), () =>
					{
						Debug.Log("Pressed force mission prgoress for " + state.missionDefID);
						view.ForceMissionProgress(player.id, state.missionDefID, response =>
						{
							Debug.Log("Mission Updated");
							entry.UpdateStars(response.missionInfo.stars);
						}, () =>
						{
						});
					});
                    // Mission rows are tracked in their own list but placed in the same pane as
                    // inventory rows.
                    missionEntries.Add(entry);
					entry.transform.SetParent(inventoryListPane);
					entry.transform.localScale = Vector3.one;
                });
			});
        }

        public void OnInbox()
        {
			ClearDisplay();
            // A null or empty inbox leaves the pane blank after clearing.
            if (inbox == null || !inbox.Any())
			{
				return;
			}
			inbox.ForEach(i =>
			{
				var entry = Instantiate(inboxEntryProto);

				entry.gameObject.SetActive(true);
				entry.Populate(i, item =>
				{
					view.DeleteInboxItemFromPlayer(player, item);
					// Populate is called with bringForward false so the screen is not activated
					// again. Populate ends in OnInventory, so after a delete the panel shows the
					// inventory tab.
					Populate(player, inbox.Where(checking => !checking.itemID.Equals(item.itemID)).ToList(), false);
                });
				inboxEntries.Add(entry);
				entry.transform.SetParent(inventoryListPane);
                entry.transform.localScale = Vector3.one;
			});
        }

        public void OnExternalIDs()
        {
            ClearDisplay();
            // The external IDs map each provider to a list of IDs, and one row is built for each
            // ID.
            if(!player.externalIDs.Any())
			{
                return;
			}
            foreach(var kvp in player.externalIDs)
			{
                var provider = kvp.Key;
                kvp.Value.ForEach(i =>
				{
					var entry = Instantiate(externalIDProto);
					entry.gameObject.SetActive(true);

                    var id = i;
					entry.Populate(kvp.Key, id, () =>
					{
						view.UnlinkExternalID(player, provider, id, () =>
						{
							Debug.Log("ID removed: ["+provider + ", " + id + "]");
						},
						() =>
						{
						});
					});
                    externalIDs.Add(entry);
					entry.transform.SetParent(inventoryListPane);
					entry.transform.localScale = Vector3.one;
				});
			}
        }

        public void OnResetName()
        {
            Debug.Log("Clicked reset name.");
            view.ResetPlayerName(player);
        }

        public void OnUnlinkExternalIDs()
        {
			Debug.Log("Clicked unlink external IDs.");
			view.UnlinkExternalIDs(player);
        }

        /// <summary>
        /// This destroys the tracked rows of all four kinds and clears the context detail, so each
        /// tab starts from an empty pane. Every tab handler calls it first.
        /// </summary>
        void ClearDisplay()
        {
            inventory.ForEach(i => Destroy(i.gameObject));
            inventory.Clear();

			inboxEntries.ForEach(i => Destroy(i.gameObject));
			inboxEntries.Clear();

			missionEntries.ForEach(i => Destroy(i.gameObject));
			missionEntries.Clear();

			externalIDs.ForEach(i => Destroy(i.gameObject));
			externalIDs.Clear();

			contextActionDetail.Clear();
        }
    }
}
