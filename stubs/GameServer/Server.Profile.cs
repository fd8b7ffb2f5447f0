// Stand-in for the game server: a player's profile and name, the push token, the tutorial's progress, and
// binding a platform account to the player (with the rebind that settles a conflict).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public partial class Server
    {
        Reply ProfileRoutes(ReceivedRequest r, string[] seg, Player p)
        {
            bool get = r.Method == "GET", post = r.Method == "POST";
            if (get && seg.Length == 2 && seg[0] == "players")
            {
                Player other;
                if (!State.Players.TryGetValue(seg[1], out other)) return Error(404, "PLAYER_NOT_FOUND", "No player " + seg[1]);
                return Json(new Dictionary<string, object> { { "playerInfo", PlayerInfo(other) } });
            }
            if (post && r.Path == "players")
            {
                // UpdatePlayerRequest: a name within the player rules' lengths, and the language.
                JsonData req = JsonMapper.ToObject(r.Body);
                string name = Str(req, "name");
                JsonData nameRules = GameData("PlayerRules.json")["nameRules"];
                if (name != null)
                {
                    name = name.Trim();
                    if (name.Length < (int)nameRules["minLength"] || name.Length > (int)nameRules["maxLength"])
                        return Error(400, "INVALID_NAME", "A name has " + nameRules["minLength"] + " to " + nameRules["maxLength"] + " letters");
                    p.name = name;
                }
                if (Str(req, "language") != null) p.language = Str(req, "language");
                return Json(new Dictionary<string, object>());
            }
            if (post && (r.Path == "players/gcmTokens" || r.Path == "players/apnsTokens"))
            {
                p.pushToken = r.Query.GetValueOrDefault("token");
                return Json(new Dictionary<string, object>());
            }
            if (post && (r.Path == "players/ftue" || r.Path == "players/ftue/step")) return FtueProgress(r, p);
            if (post && r.Path == "auth/bind") return Bind(r, p);
            if (post && r.Path == "auth/rebind") return Rebind(r, p);
            return null;
        }

        // InitializeFtuePhaseRequest starts a phase at its current version; CompleteFtueStepRequest records its last step.
        Reply FtueProgress(ReceivedRequest r, Player p)
        {
            JsonData req = JsonMapper.ToObject(r.Body);
            string phaseName = Str(req, "phaseName");
            JsonData phase = null;
            foreach (JsonData d in GameData("FtueRules.json")["ftuePhases"])
                if ((string)d["id"] == phaseName) phase = d;
            if (phase == null) return Error(400, "ERR_UNKNOWN_FTUE_PHASE", "No phase " + phaseName);

            FtueProgress progress = p.ftueProgress.FirstOrDefault(f => f.phaseID == phaseName);
            if (r.Path == "players/ftue")
            {
                p.ftueProgress.Remove(progress);
                progress = new FtueProgress { phaseID = phaseName, version = (string)phase["currentVersion"], variant = Str(req, "variant") };
                p.ftueProgress.Add(progress);
            }
            else
            {
                if (progress == null) return Error(400, "ERR_FTUE_PHASE_NOT_STARTED", "Phase " + phaseName + " was not started");
                progress.lastCompletedStep = Str(req, "stepName");
            }
            return Json(new Dictionary<string, object> { { "updatedProgress", progress } });
        }

        // The credential is bound to the player unless another player holds it: then a conflict with a token
        // that the rebind gives back.
        Reply Bind(ReceivedRequest r, Player p)
        {
            JsonData auth = JsonMapper.ToObject(r.Body)["auths"][0];
            string type = Str(auth, "authType");
            string key = type + ":" + (!string.IsNullOrEmpty(Str(auth, "expectedUserID")) ? Str(auth, "expectedUserID") : Str(auth, "credentials"));
            string holderID;
            if (State.Accounts.TryGetValue(key, out holderID) && holderID != p.id && State.Players.ContainsKey(holderID))
            {
                string token = Guid.NewGuid().ToString();
                State.RebindTokens[token] = new[] { key, p.id, holderID };
                return Json(new Dictionary<string, object>
                {
                    { "succeeded", false }, { "conflictingAccount", PlayerInfo(State.Players[holderID]) }, { "reBindToken", token },
                });
            }
            State.Accounts[key] = p.id;
            if (!p.boundAccounts.Contains(type)) p.boundAccounts.Add(type);
            return Json(new Dictionary<string, object> { { "succeeded", true } });
        }

        // ReBindAccountRequest: of the two players of the conflict, the source is dropped and the target keeps
        // the credentials of both.
        Reply Rebind(ReceivedRequest r, Player p)
        {
            JsonData req = JsonMapper.ToObject(r.Body);
            string[] conflict;
            string token = Str(req, "reBindToken") ?? "";
            if (!State.RebindTokens.TryGetValue(token, out conflict) || conflict[1] != p.id)
                return Error(400, "ERR_INVALID_REBIND_TOKEN", "No conflict for this token");
            string source = Str(req, "sourceAccountID"), target = Str(req, "targetAccountID");
            if (!(source == conflict[1] && target == conflict[2]) && !(source == conflict[2] && target == conflict[1]))
                return Error(400, "ERR_INVALID_REBIND_ACCOUNTS", "The accounts are not those of the conflict");

            State.RebindTokens.Remove(token);
            Player kept = State.Players[target], dropped = State.Players[source];
            foreach (string key in State.Accounts.Where(a => a.Value == source).Select(a => a.Key).ToList())
                State.Accounts[key] = target;
            State.Accounts[conflict[0]] = target;
            foreach (string type in dropped.boundAccounts.Concat(new[] { conflict[0].Split(':')[0] }))
                if (!kept.boundAccounts.Contains(type)) kept.boundAccounts.Add(type);
            State.RemovePlayer(dropped);
            return Json(new Dictionary<string, object> { { "succeeded", true } });
        }
    }

    public partial class Player
    {
        public string pushToken;
    }

    public partial class GameState
    {
        // A bind conflict's token -> the credential, the player asking and the player holding it.
        public readonly Dictionary<string, string[]> RebindTokens = new Dictionary<string, string[]>();

        // A player dropped with its sessions and its place in its guild.
        public void RemovePlayer(Player p)
        {
            Guild g = GuildOf(p);
            if (g != null) { g.memberIDs.Remove(p.id); g.adminIDs.Remove(p.id); }
            foreach (string session in Sessions.Where(s => s.Value == p.id).Select(s => s.Key).ToList())
                Sessions.Remove(session);
            Players.Remove(p.id);
        }
    }
}
