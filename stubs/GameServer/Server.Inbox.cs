// Stand-in for the game server: the player's inbox (GET inboxItems, POST inboxItems/claim, POST inboxItems/discard):
// a claim gives the item's attachments and runs its actions (a guild invite joins the guild), then removes it.
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply InboxRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            if (r.Method == "GET" && r.Path == "inboxItems")
                return Json(new Dictionary<string, object> { { "inboxItems", State.Inbox(p) } });
            if (r.Method != "POST" || seg.Length != 2 || seg[0] != "inboxItems") return null;
            JsonData req = JsonMapper.ToObject(r.Body);
            if (seg[1] == "discard") return Json(ClaimOrDiscard(p, new[] { Str(req, "inboxItemID") }, false));
            if (seg[1] != "claim") return null;
            return Json(ClaimOrDiscard(p, Enumerable.Range(0, req["inboxItemIds"].Count).Select(i => (string)req["inboxItemIds"][i]), true));
        }

        // ClaimInboxItemsResponse (a discard answers the same, less the awards: DiscardInboxItemResponse). An item
        // that is not in the inbox (claimed, discarded or expired) is an error in errorsProcessingActions.
        Dictionary<string, object> ClaimOrDiscard(Player p, IEnumerable<string> ids, bool claim)
        {
            List<InventoryItem> items = new List<InventoryItem>();
            List<Card> cards = new List<Card>();
            List<string> done = new List<string>(), errors = new List<string>();
            foreach (string id in ids)
            {
                InboxItem item = State.Inbox(p).FirstOrDefault(i => i.itemID == id);
                if (item == null)
                {
                    errors.Add("INBOX_ITEM_NOT_FOUND");
                    continue;
                }
                p.inbox.Remove(item);
                if (!claim) continue;
                foreach (InboxActionAttachment action in item.actionAttachments)
                {
                    string error = action.actionType == "GUILD_INVITE" ? State.JoinGuild(p, action.actionParams["guildID"], MaxGuildMembers()) : "UNKNOWN_ACTION";
                    if (error == null) done.Add(action.actionType); else errors.Add(error);
                }
                List<InventoryItem> given = (item.attachments ?? new List<InventoryItem>()).Concat((item.cardAttachments ?? new List<string>()).Select(c => new InventoryItem { itemName = CardPrefix + c, itemQuantity = 1 })).ToList();
                cards.AddRange(Give(p, given));
                items.AddRange(given);
            }
            Dictionary<string, object> response = new Dictionary<string, object> { { "actionsProcessedSuccessfully", done }, { "errorsProcessingActions", errors } };
            if (claim)
            {
                response["itemsAwarded"] = items;
                response["cardsAwarded"] = cards;
            }
            return response;
        }

        int MaxGuildMembers()
        {
            return (int)GameData(GameDefFiles["GUILD_RULES"])["maxMemberCount"];
        }
    }
}
