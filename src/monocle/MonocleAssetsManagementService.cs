/*
 * Resolves sprites and asset definitions for items and cards, built on the inherited GetAsset,
 * GetAssetAsync and GetAllAssets calls. An icon request goes through GetIcon to
 * GetSpriteIconFromItemName and then GetTargetSprite. GetTargetSprite classifies the item ID with
 * MonocleGameConstants and records the result in a MonocleAssetInfo, with the card definition
 * filled in by AssignCardDefinitionInfo. It then picks a sprite through a fixed order of checks,
 * ending with an icons-bundle entry named after the item and finally "icon_missing". The injected
 * rules services supply icon names for equipment, training and skill items, and card definitions
 * for headshots and asynchronous character-definition loads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using jalvabex.prirovex.sharedcomponents;
using UnityEngine;
using Object = UnityEngine.Object;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Result of classifying an item ID in GetTargetSprite. cardDefinitionInfo is set only when the
    /// ID is a card, a shard or a card definition ID, and stays null if the lookup finds nothing.
    /// </summary>
    public class MonocleAssetInfo
    {
        public string id;
        public bool isCard;
        public bool isShard;
        public CardDefinitionInfo cardDefinitionInfo;
    }

    [Serializable]
    public class MonocleAssetsManagementService : AssetsManagementService
    {
        public const string ICONS_BUNDLE = "icons";
        public const string HEADSHOTS_BUNDLE = "headshots";
        /// <summary>
        /// Bundle names passed to GetAsset and GetAllAssets throughout this class.
        /// </summary>
        public const string FTUE_BUNDLE = "ftue";
        public const string FTUE_DATA_BUNDLE = "ftuedata";

        /// <summary>
        /// Asset name loaded from the card's own bundle named by its assetsBundle field, so each
        /// character bundle must contain an asset with this name.
        /// </summary>
        public const string ASSETDEFINITION_CHARACTER = "CharacterAssetDefinition.asset";

        /// <summary>
        /// The four injected services are assigned through the Inject attribute and dereferenced
        /// without null checks by the icon and character lookups, so they must be set before those
        /// calls.
        /// </summary>
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public CardRulesService cardRulesService { get; set; }

        /// <summary>
        /// The object created here is replaced by the out assignment in GetTargetSprite, and this
        /// overload discards the classification.
        /// </summary>
        public Sprite GetIcon(string itemName)
        {
            MonocleAssetInfo assetInfo = new MonocleAssetInfo();
            return GetIcon(itemName, out assetInfo);
        }
        
        public Sprite GetIcon(string itemName, out MonocleAssetInfo assetInfo)
        {
            return GetSpriteIconFromItemName(itemName, out assetInfo);
        }

        /// <summary>
        /// The rules service maps the level to an icon name, which then goes through the full
        /// item-ID classification in GetTargetSprite.
        /// </summary>
        public Sprite GetIconForEquipmentLevel(int equipmentLevel)
        {
            return GetIcon(equipmentRulesService.GetIconForEquipmentLevel(equipmentLevel));
        }

        public Sprite GetFtueSprite(string spriteName)
        {
            return GetAsset<Sprite>(spriteName, FTUE_BUNDLE);
        }

        /// <summary>
        /// Null assets are skipped. The two type checks are independent, so an asset matching both
        /// types lands in both lists. The full unfiltered array is also returned.
        /// </summary>
        public Object[] GetAllFtueDataAssets(out List<FtueSequenceStepConversation> missionConversations, out List<FtueSequenceData> ftueSequenceDatas)
        {
            Object[] assets = GetAllAssets(FTUE_DATA_BUNDLE);

            missionConversations = new List<FtueSequenceStepConversation>();
            ftueSequenceDatas = new List<FtueSequenceData>();

            foreach (Object asset in assets)
            {
                if (asset != null)
                {
                    if (asset is FtueSequenceStepConversation)
                    {
                        FtueSequenceStepConversation conversation = (FtueSequenceStepConversation)asset;
                        missionConversations.Add(conversation);
                    }

                    if (asset is FtueSequenceData)
                    {
                        FtueSequenceData ftueSequenceData = (FtueSequenceData)asset;
                        ftueSequenceDatas.Add(ftueSequenceData);
                    }
                }
            }

            return assets;
        }

        /// <summary>
        /// A null or empty ID returns null without invoking any callback. Otherwise the definition
        /// is looked up and the overload below handles a missing result.
        /// </summary>
        public ManagedAssetHandlerData GetCharacterAssetDefinition(string cardDefinitionID, Action<Object> completeCallback = null, Action<float> progressCallback = null, Action errorCallback = null)
        {
            if (string.IsNullOrEmpty(cardDefinitionID))
            {
                return null;
            }

            CardDefinitionInfo cdi = cardDefinitionService.GetCardDefinition(cardDefinitionID);

            return GetCharacterAssetDefinition(cdi, completeCallback, progressCallback, errorCallback);
        }

        public ManagedAssetHandlerData GetCharacterAssetDefinition(CardDefinitionInfo cdi, Action<Object> completeCallback = null, Action<float> progressCallback = null, Action errorCallback = null)
        {
            if (cdi != null)
            {
                // Either field being non-empty is enough to proceed, but only assetsBundle is used
                // as the bundle name for the asynchronous load, with the character manage mode.
                if (!string.IsNullOrEmpty(cdi.cardDefinitionID) || !string.IsNullOrEmpty(cdi.assetsBundle))
                {
                    return GetAssetAsync(ASSETDEFINITION_CHARACTER,
                        cdi.assetsBundle,
                        completeCallback,
                        progressCallback,
                        errorCallback,
                        MonocleGameConstants.ManageModeMonocleCharacters);
                }
                
                
                // On either failure path only an error is logged and null returned, and none of
                // the callbacks are called.
                Debug.LogErrorFormat("[{0}] The supplied cardDefinitionID or assetsBundle field is null or empty and cannot be used to get asset's character definition.", GetType().Name);
            }
            else
            {
                Debug.LogErrorFormat("[{0}] CardDefinitionInfo is null and cannot get asset's character definition.", GetType().Name);
            }

            return null;
        }

        private Sprite GetSpriteIconFromItemName(string itemID, out MonocleAssetInfo assetInfo)
        {
            return GetTargetSprite(itemID, out assetInfo);
        }

        /// <summary>
        /// Headshot names are the card's assetsBundle plus "_headshot", so a bundle "knight" loads
        /// "knight_headshot" from the headshots bundle. A missing definition falls back to
        /// icon_missing.
        /// </summary>
        private Sprite GetCardHeadshot(CardDefinitionInfo cardDefinitionInfo)
        {
            if (cardDefinitionInfo == null)
            {
                return GetAsset<Sprite>("icon_missing", ICONS_BUNDLE);
            }
            return GetAsset<UnityEngine.Sprite>(string.Format("{0}_headshot", cardDefinitionInfo.assetsBundle), HEADSHOTS_BUNDLE);
        }

        private Sprite GetTargetSprite(string itemID, out MonocleAssetInfo assetInfo)
        {
            // The info object is filled before the empty-ID check, so callers receive a populated
            // MonocleAssetInfo even when the icon_missing sprite is returned.
            assetInfo = new MonocleAssetInfo();
            assetInfo.id = itemID;
            assetInfo.isCard = MonocleGameConstants.ItemIsCard(itemID);
            assetInfo.isShard = MonocleGameConstants.ItemIsShard(itemID);
            AssignCardDefinitionInfo(assetInfo);
            
            if (string.IsNullOrEmpty(itemID))
            {
                Debug.LogWarningFormat("[{0}] Missing asset warning with {1}.", GetType().Name, itemID);
                return GetAsset<Sprite>("icon_missing", ICONS_BUNDLE);
            }
            
            // Equipment returns null, not icon_missing, when its definition cannot be found.
            if(MonocleGameConstants.ItemIsEquipment(itemID))
            {
                string id = MonocleGameConstants.GetEquipmentIdFromEquipmentCurrencyName(itemID);

                EquipmentDefinition ed = equipmentRulesService.GetEquipmentDefinition(id);
                if (ed != null)
                {
                    return GetAsset<Sprite>(ed.iconName, ICONS_BUNDLE);
                }

                Debug.LogError("Failed to find icon for Equipment:" + itemID);
                
                return null;
            }

            if(MonocleGameConstants.ItemIsTraining(itemID))
            {
                int tier = MonocleGameConstants.GetTrainingTierFromTrainingItemName(itemID);
                return GetAsset<Sprite>(cardRulesService.GetIconForTrainingItem(tier), ICONS_BUNDLE);
            }
            
            if(MonocleGameConstants.ItemIsSkill(itemID))
            {
                // The tier is the second ':'-separated part, so an ID like "x:3" gives tier 3.
                // int.Parse throws if that part is missing or not a number.
                string[] parameters = itemID.Split(':');
                int tier = int.Parse(parameters[1]);
                return GetAsset<Sprite>(cardRulesService.GetIconForSkillItem(tier), ICONS_BUNDLE);
            }
            
            // Card definition IDs, cards and shards all resolve to a headshot using the definition
            // found by AssignCardDefinitionInfo.
            if (MonocleGameConstants.ItemIsCardDefinitionID(itemID))
            {
                return GetCardHeadshot(assetInfo.cardDefinitionInfo);
            }

            if (assetInfo.isCard || assetInfo.isShard)
            {
                return GetCardHeadshot(assetInfo.cardDefinitionInfo);
            }
            
            if(MonocleGameConstants.ItemIsCoupon(itemID))
            {
                return GetAsset<Sprite>("icon_coupon", ICONS_BUNDLE);
            }

            // These fixed currency names map to their icons by exact, case-sensitive string match.
            if(itemID.Equals("Gold"))
            {
                return GetAsset<Sprite>("icon_coins", ICONS_BUNDLE);
            }

            if(itemID.Equals("AllyPoint"))
            {
                return GetAsset<Sprite>("icon_ally", ICONS_BUNDLE);
            }

            if(itemID.Equals("PvPPoint"))
            {
                return GetAsset<Sprite>("icon_pvp", ICONS_BUNDLE);
            }

            if(itemID.Equals("PvPTrophy"))
            {
                return GetAsset<Sprite>("icon_trophies", ICONS_BUNDLE);
            }

            if(itemID.Equals("XP"))
            {
                return GetAsset<Sprite>("icon_xp", ICONS_BUNDLE);
            }
            
            if(itemID.Equals("SimTicket"))
            {
                return GetAsset<Sprite>("icon_simTicket", ICONS_BUNDLE);
            }

            // Bonus energy shares the normal energy icon, and all three gem variants share the
            // gems icon.
            if(itemID.Equals("Energy") || itemID.Equals(MonocleGameConstants.GetBonusEnergyItemName()))
            {
                return GetAsset<Sprite>("icon_energy", ICONS_BUNDLE);
            }

            if(itemID.Equals("Gem") || itemID.Equals("GemEarned") || itemID.Equals("GemPaid"))
            {
                return GetAsset<Sprite>("icon_gems", ICONS_BUNDLE);
            }

            if(itemID.Equals("GuildCurrency"))
            {
                return GetAsset<Sprite>("icon_guild", ICONS_BUNDLE);
            }

            {
                // Last resort before the missing icon: a sprite in the icons bundle named exactly
                // like the item ID.
                var sprite = GetAsset<Sprite>(itemID, ICONS_BUNDLE);
                if (sprite != null) return sprite;
            }
            
            // Reached only when no rule matched and the icons bundle has no sprite with that name.
            Debug.LogErrorFormat("[{0}] Missing asset detected with {1}.", GetType().Name, itemID);

            return GetAsset<Sprite>("icon_missing", ICONS_BUNDLE);
        }

        /// <summary>
        /// The three checks run in order and each overwrites the previous result. An ID that is
        /// both a card and a card definition ID therefore ends up with the definition looked up by
        /// the raw ID.
        /// </summary>
        private void AssignCardDefinitionInfo(MonocleAssetInfo assetInfo)
        {
            if (assetInfo != null && !string.IsNullOrEmpty(assetInfo.id))
            {
                if (assetInfo.isCard)
                {
                    assetInfo.cardDefinitionInfo = cardDefinitionService.GetCardDefinition(MonocleGameConstants.GetCardIdFromCardItemName(assetInfo.id));
                }

                if (assetInfo.isShard)
                {
                    assetInfo.cardDefinitionInfo = cardDefinitionService.GetCardDefinition(MonocleGameConstants.GetCardIdFromShardItemName(assetInfo.id));
                }

                if (MonocleGameConstants.ItemIsCardDefinitionID(assetInfo.id))
                {
                    assetInfo.cardDefinitionInfo = cardDefinitionService.GetCardDefinition(assetInfo.id);
                }
            }
        }
    }
}
