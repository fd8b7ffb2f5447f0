using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Container that houses user messages like regular chat messages and pvp log entries
    /// </summary>
    public class GuildChatPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private MessageOrg chatMessageOrgPrefab;

        [SerializeField]
        private Transform chatContentParent; // the child object that is used with ScrollRect

        /// <summary>
        /// Set by Show; OnSenderButton needs it, so sender taps before the first Show would
        /// dereference null.
        /// </summary>
        protected ChatView parentChatView;
        protected GameObjectPool messageItemPool;
        /// <summary>
        /// Rows currently on screen, oldest first, capped at 100; the oldest row is reused when the
        /// cap is reached.
        /// </summary>
        protected Queue<MessageOrg> usedMessages = new Queue<MessageOrg>();
        // For the case where the user scrolls from guild to kingdom chat and back, don't add
        // duplicates to the message pool
        private Dictionary<string, bool> displayedMessages = new Dictionary<string, bool>();

        private void Awake()
        {
            // If we get to awake and have children, it's a prefab from a previous life, so clear it.
            for(int i = 0; i < this.chatContentParent.childCount; i++)
            {
                Destroy(this.chatContentParent.GetChild(i).gameObject);
            }

            for(int i = 0; i < this.chatContentParent.childCount; i++)
            {
                Destroy(this.chatContentParent.GetChild(i).gameObject);
            }

            // The pool is created here, so the Add methods quietly do nothing until Awake has run.
            this.messageItemPool = new GameObjectPool(this.chatMessageOrgPrefab.gameObject, 100, this.chatContentParent);
        }

        /// <summary>
        /// Start showing this chat channel
        /// </summary>
        public void Show(ChatView parentView)
        {
            this.parentChatView = parentView;

            // Returns every shown row to the pool, hidden, so the channel starts empty each time
            // it is shown.
            while (this.usedMessages.Count > 0)
            {
                MessageOrg org = this.usedMessages.Dequeue();
                this.messageItemPool.Push(org);
                org.gameObject.SetActive(false);
                // Cleared only if there was at least one row to return; with no rows the ID set
                // keeps its entries.
                this.displayedMessages.Clear();
            }
            this.gameObject.SetActive(true);
        }
        /// <summary>
        /// Add a raw message to this channel's logs.
        /// </summary>
        public void AddRawMessage(string messageID, string message, System.DateTime timestamp)
        {
            if (this.messageItemPool != null)
            {
                // A repeated non-null ID returns early; null IDs are never tracked and so always
                // show.
                if(!this.MaybeUpdateDisplayedMessages(messageID))
                {
                    return;
                }
                // Keep track of the MAX_SIZE most recent messages
                MessageOrg item = null;
                // At 100 rows the oldest row is recycled instead of growing the list, e.g. the
                // 101st message reuses the 1st row.
                if (this.usedMessages.Count >= 100)
                {
                    item = this.usedMessages.Dequeue();
                }
                else
                {
                    item = this.messageItemPool.Pop<MessageOrg>(true);
                }

                // Remove the messageId from displayedMessages.
                if(item.messageId != null)
                {
                    // The recycled row's old ID is forgotten, so that message could be shown again
                    // if it arrives later.
                    this.displayedMessages.Remove(item.messageId);
                }

                // Add the raw message.
                item.ShowRawMessage(messageID, message, timestamp);
                // Sorting runs before this row is enqueued, so the new row is not placed until the
                // next sort.
                this.SortMessagesByTimeStamp();
                this.usedMessages.Enqueue(item);
            }
        }

        /// <summary>
        /// Add a message to this channel's logs
        /// </summary>
        public void AddMessage(string messageID, string sender, string senderId, string message, string channel, System.DateTime? timestamp)
        {
            if (this.messageItemPool != null)
            {
                if(!this.MaybeUpdateDisplayedMessages(messageID))
                {
                    return;
                }
                // Keep track of the MAX_SIZE most recent messages
                MessageOrg item = null;
                if (this.usedMessages.Count >= 100)
                {
                    item = this.usedMessages.Dequeue();
                }
                else
                {
                    item = this.messageItemPool.Pop<MessageOrg>(true);
                }

                // Remove the messageId from displayedMessages.
                if(item.messageId != null)
                {
                    this.displayedMessages.Remove(item.messageId);
                }

                // Throws if timestamp is null, since .Value is read without checking.
                item.ShowMessageForChat(messageID, sender, senderId, message, channel, timestamp.Value);
                this.SortMessagesByTimeStamp();
                item.onSenderButton = this.OnSenderButton;
                this.usedMessages.Enqueue(item);
            }
        }
        /// <summary>
        /// Reorders sibling indexes so the layout lists rows oldest first by timeStamp.
        /// </summary>
        public  void SortMessagesByTimeStamp()
        {
            List<MessageOrg> chatMsgsByTime = this.usedMessages.OrderBy(m => m.timeStamp).ToList();
            for(int i = 0; i < chatMsgsByTime.Count; i++)
            {
                chatMsgsByTime[i].transform.SetSiblingIndex(i);
            }
        }

        public void OnSenderButton(string playerId)
        {
            this.parentChatView.showPlayerDetailsPopupViewSignal.Dispatch(playerId);
        }

        /// <summary>
        /// Add a pvp log item to this channel's logs
        /// </summary>
        public void AddPvpActivityLogEntry(string messageID, PvpActivityLogEntryInfo item)
        {

            if (this.messageItemPool != null)
            {
                if(!this.MaybeUpdateDisplayedMessages(messageID))
                {
                    return;
                }
                // Keep track of the MAX_SIZE most recent messages
                MessageOrg messageItem = null;
                if (this.usedMessages.Count >= 100)
                {
                    messageItem = this.usedMessages.Dequeue();
                }
                else
                {
                    messageItem = this.messageItemPool.Pop<MessageOrg>(true);
                }
                // Remove the messageId from displayedMessages.
                if(messageItem.messageId != null)
                {
                    this.displayedMessages.Remove(messageItem.messageId);
                }

                messageItem.ShowMessageForPvpLogEntry(messageID, item);
                // This path enqueues before sorting, so the new entry is placed at once, unlike
                // the other two Add methods.
                this.usedMessages.Enqueue(messageItem);
                this.SortMessagesByTimeStamp();
            }
        }

        /// <summary>
        /// Hide this channel's view
        /// </summary>
        public void Hide()
        {
            // Forgetting the IDs lets messages that are delivered again when the channel reopens
            // be shown again.
            this.displayedMessages.Clear();
            this.gameObject.SetActive(false);
        }

        public void Update()
        {

        }

        /// <param name="messageID"> The id of the message that should be checked for existing already previously.</param>
        /// <returns>False if the message should not be displayed in the Ui because it's already been recieved and displayed. True if the message should be displayed.</returns>
        private bool MaybeUpdateDisplayedMessages(string messageID)
        {
            // Returns false for an ID already on screen; otherwise records a non-null ID and
            // returns true.
            if(messageID != null && this.displayedMessages.ContainsKey(messageID))
            {
                return false;
            }
            if(messageID != null)
            {
                this.displayedMessages.Add(messageID, true);
            }
            return true;
        }
    }
}
