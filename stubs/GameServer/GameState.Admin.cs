// Stand-in for the game server: what it keeps for the admin tool: the admin logins (Data/admins.json), the admin
// sessions, and the global inbox items sent to every player.
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public class AdminLogin
    {
        public string adminUserName;
        public string authCredentials;
    }

    public partial class GameState
    {
        public readonly List<AdminLogin> Admins;
        // session id -> admin user name
        public readonly Dictionary<string, string> AdminSessions = new Dictionary<string, string>();
        public readonly List<InboxItem> GlobalInbox = new List<InboxItem>();

        // The name a new player gets (Data/newPlayer.json), which a reset name goes back to.
        public string NewPlayerName { get { return (string)JsonMapper.ToObject(newPlayerJson)["name"]; } }
    }
}
