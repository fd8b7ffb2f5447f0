using System;

namespace jalvabex.prirovex.monocle.server.chat.protocol
{
	/// <summary>
	/// One line from the chat server: a chat message in a channel, or a control line whose channel
	/// is "ACK" (message = the command acknowledged) or "ERR" (message = the error code, e.g.
	/// INSUFFICIENT_PERMISSIONS). Control lines carry no id, sender or timestamp.
	/// </summary>
	public class ChatServerMessage
	{
		public string id { get; set; }
		public string channel { get; set; }
		public string senderName { get; set; }
		public string senderPlayerID { get; set; }
		public string message { get; set; }
		public DateTime? timestamp { get; set; }
	}
}
