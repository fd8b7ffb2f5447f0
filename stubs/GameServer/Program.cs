// Stand-in for the game server: the command line. Listens on 127.0.0.1 at the port given by --port, else
// src/Assets/StreamingAssets/config.json gameServerPort; the chat server at --chat-port, else config.json
// chatServerPort (none when 0). Runs until stopped (Ctrl+C).
using System;
using System.IO;
using System.Threading;
using LitJson;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = -1, chatPort = -1;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--chat-port") chatPort = int.Parse(args[i + 1]);
            }

            Server server = new Server { Log = Console.Out };
            if (port < 0 || chatPort < 0)
            {
                string configFile = Path.Combine(Server.FindRepoRoot(), "src", "Assets", "StreamingAssets", "config.json");
                JsonData config = JsonMapper.ToObject(File.ReadAllText(configFile));
                if (port < 0) port = (int)config["gameServerPort"];
                if (chatPort < 0) chatPort = config.Keys.Contains("chatServerPort") ? (int)config["chatServerPort"] : 0;
            }

            server.Start(port, chatPort > 0 ? chatPort : -1);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:{0}/{1}", server.Port,
                server.Chat != null ? ", chat on port " + server.Chat.Port : "");
            Console.WriteLine("Serving game data from {0}", server.GameDataDir);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
        }
    }
}
