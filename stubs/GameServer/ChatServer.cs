// Stand-in for the chat server: the protocol documented at the top of src/monocle/server/chat/ChatServerManager.cs
// (newline-delimited JSON over TCP on loopback). Players are known by their game session; messages are relayed
// to the clients that joined the channel and kept in a log for REPLAY.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    public class ChatServer
    {
        const int LOG_LENGTH = 50;

        class Client
        {
            public TcpClient tcp;
            public StreamWriter writer;
            public Player player;
            public readonly HashSet<string> channels = new HashSet<string>();
        }

        readonly Server server;
        TcpListener listener;
        readonly List<Client> clients = new List<Client>();
        // channel -> its recent messages (JSON lines), oldest first
        readonly Dictionary<string, List<string>> log = new Dictionary<string, List<string>>();
        long nextID = 1;

        public int Port { get; private set; }

        public ChatServer(Server server)
        {
            this.server = server;
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "ChatServer" }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (server.StateLock)
            {
                foreach (Client c in clients) c.tcp.Close();
                clients.Clear();
            }
        }

        void Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Client c = new Client { tcp = tcp, writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                lock (server.StateLock) clients.Add(c);
                new Thread(() => Read(c)) { IsBackground = true }.Start();
            }
        }

        void Read(Client c)
        {
            try
            {
                StreamReader reader = new StreamReader(c.tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    lock (server.StateLock) Handle(c, line);
                }
            }
            catch (Exception) { }
            lock (server.StateLock) clients.Remove(c);
            c.tcp.Close();
        }

        void Handle(Client c, string line)
        {
            JsonData cmd;
            try { cmd = JsonMapper.ToObject(line); }
            catch (Exception) { Control(c, "ERR", "BAD_COMMAND"); return; }
            string type = Server.Str(cmd, "type"), channel = Server.Str(cmd, "channel");

            if (type == "AUTH")
            {
                c.player = server.State.PlayerForSession(Server.Str(cmd, "sessionID"));
                if (c.player == null) { Control(c, "ERR", "NOT_AUTHENTICATED"); return; }
                c.channels.Clear();
                if (cmd.Keys.Contains("channels") && cmd["channels"] != null && cmd["channels"].IsArray)
                    foreach (JsonData ch in cmd["channels"])
                        if (ch.IsString) Join(c, (string)ch);
                Control(c, "ACK", type);
                return;
            }
            if (c.player == null) { Control(c, "ERR", "NOT_AUTHENTICATED"); return; }

            switch (type)
            {
                case "JOIN":
                    if (Join(c, channel)) Control(c, "ACK", type);
                    break;
                case "LEAVE":
                    c.channels.Remove(channel);
                    Control(c, "ACK", type);
                    break;
                case "REPLAY":
                    if (channel != null && !Allowed(c.player, channel)) { Control(c, "ERR", "INSUFFICIENT_PERMISSIONS"); return; }
                    foreach (string ch in channel != null ? new[] { channel } : c.channels.ToArray())
                        if (log.ContainsKey(ch))
                            foreach (string m in log[ch]) c.writer.WriteLine(m);
                    Control(c, "ACK", type);
                    break;
                case "SEND":
                    if (!Allowed(c.player, channel)) { Control(c, "ERR", "INSUFFICIENT_PERMISSIONS"); return; }
                    string msg = JsonMapper.ToJson(new Dictionary<string, object>
                    {
                        { "id", (nextID++).ToString() }, { "channel", channel }, { "senderName", c.player.name },
                        { "senderPlayerID", c.player.id }, { "message", Server.Str(cmd, "message") }, { "timestamp", GameState.Now() },
                    });
                    if (!log.ContainsKey(channel)) log[channel] = new List<string>();
                    log[channel].Add(msg);
                    if (log[channel].Count > LOG_LENGTH) log[channel].RemoveAt(0);
                    foreach (Client other in clients.ToList())
                        if (other == c || other.channels.Contains(channel)) Write(other, msg);
                    Control(c, "ACK", type);
                    break;
                default:
                    Control(c, "ERR", "UNKNOWN_COMMAND");
                    break;
            }
        }

        bool Join(Client c, string channel)
        {
            if (!Allowed(c.player, channel)) { Control(c, "ERR", "INSUFFICIENT_PERMISSIONS"); return false; }
            c.channels.Add(channel);
            return true;
        }

        // "global" for all; "guildMembers_<id>" for the members of that guild; "guildAdmins_<id>" for its owner and admins.
        bool Allowed(Player p, string channel)
        {
            if (channel == "global") return true;
            Guild g = server.State.GuildOf(p);
            if (channel == null || g == null) return false;
            if (channel == "guildMembers_" + g.id) return true;
            return channel == "guildAdmins_" + g.id && (g.ownerID == p.id || g.adminIDs.Contains(p.id));
        }

        void Control(Client c, string channel, string message)
        {
            Write(c, JsonMapper.ToJson(new Dictionary<string, object> { { "channel", channel }, { "message", message } }));
        }

        static void Write(Client c, string line)
        {
            try { c.writer.WriteLine(line); }
            catch (Exception) { }
        }
    }
}
