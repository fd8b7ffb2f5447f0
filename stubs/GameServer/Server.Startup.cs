// Stand-in for the game server: what refuses a client at start-up or while it runs (maintenance, a client
// older than the minimum version, a configuration version no longer accepted), and the server going away
// ("no server") and coming back with its state kept.
using System;
using System.Threading;

namespace GameServer
{
    public partial class GameState
    {
        // While set, auth answers 403 ERR_UNDER_MAINTENANCE.
        public bool maintenance;
        // A request from a client version below this one gets 412 APP_VERSION_UPDATE_REQUIRED (null: any version).
        public string minimumClientVersion;
        // While set, a request made with another configuration version than the current one gets
        // 412 CONFIGURATION_UPDATE_REQUIRED.
        public bool currentConfigurationRequired;
    }

    public partial class Server
    {
        const string CLIENT_VERSION_HEADER = "X-PRIROVEX-Client-Version";
        const string CONF_VERSION_HEADER = "X-PRIROVEX-Conf-Version";

        // Checked before any route; null when the request may go on.
        Reply Refusal(ReceivedRequest r)
        {
            string client, conf;
            Version version, minimum;
            if (r.Headers.TryGetValue(CLIENT_VERSION_HEADER, out client) && Version.TryParse(client.Trim(), out version) &&
                Version.TryParse(State.minimumClientVersion ?? "", out minimum) && version < minimum)
                return Error(412, "APP_VERSION_UPDATE_REQUIRED", "APP_VERSION_UPDATE_REQUIRED");
            if (State.currentConfigurationRequired && r.Headers.TryGetValue(CONF_VERSION_HEADER, out conf) && conf != Versions().configuration)
                return Error(412, "CONFIGURATION_UPDATE_REQUIRED", "CONFIGURATION_UPDATE_REQUIRED");
            if (State.maintenance && r.Method == "POST" && r.Path == "auth")
                return Error(403, "ERR_UNDER_MAINTENANCE", "ERR_UNDER_MAINTENANCE");
            return null;
        }

        // Unreachable: the port refuses connections; reachable again: the same port answers, with the state kept.
        public void SetReachable(bool reachable)
        {
            if (!reachable)
            {
                listener.Stop();
                return;
            }
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }
    }
}
