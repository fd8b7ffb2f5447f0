/*
 * Describes a player: id, level, friend code, registration for island PvP, last activity, guild,
 * current battle and PvP squad. The name and guildName setters pass every value through
 * LocalizationManager.Clean, so deserialized names are stored already cleaned and the getters
 * return the stored value unchanged.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class PlayerInfo {
        public string id { get; set; }

        /// <summary>
        /// Backing store for name; only the name setter writes it.
        /// </summary>
        private string cleanName;
        public string name {
            get {
                return cleanName;
            }
            set {
                cleanName = LocalizationManager.Clean( value );
            }
        }

        public int level { get; set; }
        public string friendCode { get; set; }
        public bool isRegisteredForIslandPvP { get; set; }
        public DateTime? lastActiveDate { get; set; }
        public string guildID { get; set; }

        private string cleanGuildName;
        public string guildName {
            get {
                return cleanGuildName;
            }
            set {
            	cleanGuildName = LocalizationManager.Clean( value );
            }
        }

        public BattleInfo currentBattle { get; set; }
        public List<CardInfo> pvpSquad { get; set; }

        /// <summary>
        /// Stores the value as given, skipping Clean; this is the only way to set the guild name
        /// without cleaning, and name has no such path.
        /// </summary>
        public void SetCleanGuildName( string precleanName ) {
        	cleanGuildName = precleanName;
        }
    }
}
