/*
 * Holds player rules parsed from JSON by Read and answers questions about levels, XP costs,
 * energy, level-up rewards, name length, starting cards and FTUE screens. Some getters check
 * whether the model exists and return a default of 0 or int.MaxValue when it does not.
 * GetMaxPlayerLevel, GetLevelUpRewards, GetMaxNameLength, GetInitialInventoryCard and
 * GetFtueScreenRule dereference the model directly, so Read must run before them.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using LitJson;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// This class is responsible for exposing player data rules.
    /// </summary>
    public class PlayerRulesService
    {
        protected string version;

        public PlayerRulesService()
        {
        }


        //-----------------------------
        // Public methods
        //-----------------------------
        protected PlayerRulesModel playerRulesModel { get; set; }

        /// <summary>
        /// Replaces the whole model and version on every call.
        /// </summary>
        public void Read(string json, string newVersion)
        {
            playerRulesModel = JsonMapper.ToObject<PlayerRulesModel>(json);
            this.version = newVersion;
        }

        public string GetVersion()
        {
            return this.version;
        }

        /// <summary>
        /// The highest level equals the number of XP cost entries, so 50 entries give a maximum
        /// level of 50.
        /// </summary>
        public int GetMaxPlayerLevel()
        {
            return playerRulesModel.xpCostPerLevel.Count;
        }

        public int GetPlayerLevelToUnlockAutoplay()
        {
            if(playerRulesModel != null)
            {
                return playerRulesModel.playerLevelToUnlockAutoplay;
            }

            return 0;
        }

        public int GetPlayerLevelToUnlockSquadSelect()
        {
            if(playerRulesModel != null)
            {
                return playerRulesModel.playerLevelToUnlockSquadSelect;
            }

            return 0;
        }

        /// <summary>
        /// Levels are 1-based: with costs [100, 250], level 2 returns 250, while level 0 or 3
        /// returns int.MaxValue, which makes those levels unreachable by XP.
        /// </summary>
        public int GetNeededXPForLevel(int level)
        {
            if(playerRulesModel != null)
            {
                for(int i = 0; i < playerRulesModel.xpCostPerLevel.Count; i++)
                {
                    if(level - 1 == i)
                    {
                        return playerRulesModel.xpCostPerLevel[i];
                    }
                }
            }

            return int.MaxValue;
        }

        /// <summary>
        /// Uses the first currency rule named "Energy". The two methods below search the same way.
        /// </summary>
        public int GetBasicEnergyMax()
        {
            if(playerRulesModel != null)
            {
                for(int i = 0; i < playerRulesModel.currencyRules.Count; i++)
                {
                    CurrencyRule cr = playerRulesModel.currencyRules[i];
                    if(cr.currencyName.Equals("Energy"))
                    {
                        return cr.initialMaxValue;
                    }
                }
            }

            return 0;
        }

        public int GetBasicEnergyMaxGainPerLevel()
        {
            if (playerRulesModel != null)
            {
                for (int i = 0; i < playerRulesModel.currencyRules.Count; i++)
                {
                    CurrencyRule cr = playerRulesModel.currencyRules[i];
                    if (cr.currencyName.Equals("Energy"))
                    {
                        return cr.increaseMaxPerLevel;
                    }
                }
            }

            return 0;
        }

        public int GetBasicEnergyRegenIntervalSeconds()
        {
            if (playerRulesModel != null)
            {
                for (int i = 0; i < playerRulesModel.currencyRules.Count; i++)
                {
                    CurrencyRule cr = playerRulesModel.currencyRules[i];
                    if (cr.currencyName.Equals("Energy"))
                    {
                        return cr.regenIntervalSeconds;
                    }
                }
            }

            // The int.MaxValue default means that, without an Energy rule, the regeneration
            // interval is effectively never reached.
            return int.MaxValue;
        }
        
        /// <summary>
        /// Keys are text: "everyLevel" applies at every level, and a key equal to the decimal level
        /// applies at that level only. For newLevel 5, entries from "everyLevel" and "5" are
        /// combined. Each reward's nested entry lists are flattened in enumeration order.
        /// </summary>
        public List<LootTableEntryInfo> GetLevelUpRewards(int newLevel)
        {
            List<LootTableEntryInfo> retVal = new List<LootTableEntryInfo>();

            string actualLevel = newLevel.ToString();

            foreach (KeyValuePair<string, LootTableInfo> levelUpReward in playerRulesModel.levelUpRewards)
            {
                bool isReward = false;

                if (levelUpReward.Key.Equals("everyLevel"))
                {
                    isReward = true;
                }
                else if (levelUpReward.Key.Equals(actualLevel))
                {
                    isReward = true;
                }

                if (isReward)
                {
                    foreach (List<LootTableEntryInfo> entryInfo in levelUpReward.Value.entries)
                    {
                        foreach (LootTableEntryInfo info in entryInfo)
                        {
                            retVal.Add(info);
                        }
                    }
                }
            }

            return retVal;
        }

        public int GetMaxNameLength()
        {
            // maxLength is nullable, and reading Value when it has none throws
            // InvalidOperationException.
            return playerRulesModel.nameRules.maxLength.Value;
        }

        /// <summary>
        /// The index counts only the entry groups whose first item is a card. With groups [Gold],
        /// [card A], [Gem], [card B], index 1 returns B's card ID. Returns an empty string when
        /// there are fewer cards.
        /// </summary>
        public string GetInitialInventoryCard(int index)
        {
            int cardIndex = 0;
            for(int i = 0; i < playerRulesModel.initialInventory.entries.Count; i++)
            {
                List<LootTableEntryInfo> lei = playerRulesModel.initialInventory.entries[i];
                LootTableEntryInfo leiEntry0 = lei[0];
                if(MonocleGameConstants.ItemIsCard(leiEntry0.itemName))
                {
                    if (cardIndex == index)
                    {
                        return MonocleGameConstants.GetCardIdFromCardItemName(leiEntry0.itemName);
                    }

                    cardIndex++;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first rule whose screenName matches exactly, or null if none does.
        /// </summary>
        public FtueScreenRule GetFtueScreenRule(string screenName)
        {            
            foreach (FtueScreenRule rule in playerRulesModel.ftueRules.ftueScreens){
                if (rule.screenName.Equals(screenName)){     
                    return rule;
                }
            }
            return null;
        }
    }
}
