/*
 * Answers queries over campaign data, in which sectors belong to a campaign through campaignID and
 * missions belong to a sector through sectorID. Read deserializes a JSON text into CampaignsModel
 * and rebuilds three id indexes. Every single-item lookup checks its index first and falls back to
 * a linear scan of the model lists, so lookups also work on an injected model that never went
 * through Read. Reward lists are copied with quantities scaled by GameRulesService for the
 * mission's campaign. The service also keeps the last visited mission per campaign in the model's
 * lastMissions map and builds localization keys from ids.
 */
using System.Collections;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using System;
using LitJson;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Holds the campaign data and its id indexes; when they are used, sector and mission order is
    /// always the order of the model's lists.
    /// </summary>
    [Serializable]
    public class CampaignsService
    {
        /// <summary>
        /// Set only by Read and returned by GetVersion.
        /// </summary>
        protected string version;
        /// <summary>
        /// Id indexes filled by Read; they stay empty until Read runs, and lookups then fall back
        /// to scanning campaignsModel.
        /// </summary>
        private Dictionary<string, MissionDefinitionInfo> missionDefinitionsByIdDictionary = new Dictionary<string, MissionDefinitionInfo>();
        private Dictionary<string, SectorDefinitionInfo> sectorDefinitionsByIdDictionary = new Dictionary<string, SectorDefinitionInfo>();
        private Dictionary<string, CampaignDefinitionInfo> campaignDefinitionsByIdDictionary = new Dictionary<string, CampaignDefinitionInfo>();

        /// <summary>
        /// Replaced by Read with the deserialized model, so an injected instance is kept only until
        /// the first Read.
        /// </summary>
        [Inject]
        public CampaignsModel campaignsModel { get; set; }

        [Inject]
        public GameRulesService rulesService { get; set; }

        public IEnumerable<CampaignDefinitionInfo> GetCampaigns()
        {
            return campaignsModel.campaigns;
        }

        /// <summary>
        /// Returns null for a null or empty id, so callers that enumerate the result must pass a
        /// real id.
        /// </summary>
        public IEnumerable<SectorDefinitionInfo> GetSectors(string campaignId)
        {
            if (string.IsNullOrEmpty(campaignId))
                return null;
            return campaignsModel.sectors.Where(cdi => cdi.campaignID.Equals(campaignId));
        }

        public IEnumerable<MissionDefinitionInfo> GetMissions(string sectorId)
        {
            if (string.IsNullOrEmpty(sectorId))
                return null;
            // Lazily filters the model list, keeping list order.
            return campaignsModel.missions.Where(cdi => cdi.sectorID.Equals(sectorId));
        }

        /// <summary>
        /// Concatenates sector by sector in model order, so for sectors [s1: m1, m2] and [s2: m3]
        /// the result is m1, m2, m3; an empty id makes GetSectors return null and the foreach
        /// throws.
        /// </summary>
        public IEnumerable<MissionDefinitionInfo> GetAllMissions(string campaignId)
        {
            List<MissionDefinitionInfo> decList = new List<MissionDefinitionInfo>();
            foreach (SectorDefinitionInfo sdi in GetSectors(campaignId))
            {
                decList.AddRange(GetMissions(sdi.id));
            }
            return decList;
        }

        /// <summary>
        /// Walks mission to sector to campaign, returning null at the first link that cannot be
        /// resolved.
        /// </summary>
        public CampaignDefinitionInfo GetCampaignForMission(string missionID)
        {
            MissionDefinitionInfo mdi=GetMissionInfo(missionID);
            if (mdi == null)
                return null;
            SectorDefinitionInfo sdi = GetSectorInfo(mdi.sectorID);
            if (sdi == null)
                return null;
            return GetCampaign(sdi.campaignID);
        }

        /// <summary>
        /// Each entry of rewardsLootTable is itself a collection, so a mission matches when any
        /// item in any group has this exact itemName; first-time rewards are not searched.
        /// </summary>
        public IEnumerable<MissionDefinitionInfo> GetMissionsContainingItem(string inventoryItemID)
        {
            // Missions with a null rewardsLootTable are skipped, as the reward getters below allow
            // for one.
            return campaignsModel.missions.Where(m=>m.rewardsLootTable != null && m.rewardsLootTable.entries.Any(e=> e.Any(l=>l.itemName.Equals(inventoryItemID))));
        }

        /// <summary>
        /// The sector must exist, and a non-empty cost list must contain an entry whose currency is
        /// "Energy", because First throws when none matches; a null or empty cost list gives 0.
        /// </summary>
        public int GetEnergyCostForSector(string sectorID)
        {
            SectorDefinitionInfo sectorDefinitionInfo = GetSectorInfo(sectorID);
            if (sectorDefinitionInfo.cost != null && sectorDefinitionInfo.cost.Count > 0)
            {
                var cost = sectorDefinitionInfo.cost;
                var energyCost = cost.First(c => c.currency.Equals("Energy"));
                return energyCost.quantity;
            }
            return 0;
        }

        public List<LootTableEntryInfo> GetFirstTimeLootEntriesForMission(string missionID)
        {
            // An unknown mission gives an empty list; a mission whose campaign cannot be resolved is
            // scaled as no campaign.
            CampaignDefinitionInfo campaign = GetCampaignForMission(missionID);
            string campaignID = campaign != null ? campaign.id : null;
            MissionDefinitionInfo missionInfo = GetMissionInfo(missionID);

            if (missionInfo == null || missionInfo.firstTimeRewardsLootTable == null)
                return new List<LootTableEntryInfo>();

            // Each flattened entry is copied into a new LootTableEntryInfo, so the scaled quantity
            // never changes the stored table; a null campaignID is passed to the rules service
            // when the campaign is unknown.
            return missionInfo.firstTimeRewardsLootTable.FlatEntries().Select(
                e=> new LootTableEntryInfo()
                {
                    weight=e.weight,
                    namedTableReference=e.namedTableReference,
                    itemName=e.itemName,
                    itemQuantity=rulesService.GetScaledQuantity(e.itemName,e.itemQuantity,campaignID)
                }).ToList();
        }

        /// <summary>
        /// Same as the first-time list, but built from rewardsLootTable.
        /// </summary>
        public List<LootTableEntryInfo> GetRewardLootEntriesForMission(string missionID)
        {
            CampaignDefinitionInfo campaign = GetCampaignForMission(missionID);
            string campaignID = campaign != null ? campaign.id : null;
            MissionDefinitionInfo missionInfo = GetMissionInfo(missionID);
            if (missionInfo == null || missionInfo.rewardsLootTable == null)
                return new List<LootTableEntryInfo>();

            return missionInfo.rewardsLootTable.FlatEntries().Select(
                e=> new LootTableEntryInfo()
                {
                    weight=e.weight,
                    namedTableReference=e.namedTableReference,
                    itemName=e.itemName,
                    itemQuantity=rulesService.GetScaledQuantity(e.itemName, e.itemQuantity, campaignID)
                }).ToList();
        }

        public List<LootTableEntryInfo> GetAllEntriesForMission(string missionID)
        {
            // First-time entries come before regular reward entries in the combined list.
            return GetFirstTimeLootEntriesForMission(missionID).Concat(GetRewardLootEntriesForMission(missionID)).ToList();
        }

        public int GetEnergyCostForMission(string missionID)
        {
            // The mission must exist, since a null result from GetMissionInfo is dereferenced
            // here.
            return GetEnergyCostForSector(GetMissionInfo(missionID).sectorID);
        }

        /// <summary>
        /// The ticket comes from the mission's campaign, so every mission of one campaign shares
        /// it; null when the campaign cannot be resolved.
        /// </summary>
        public FreeTicket GetMissionAttemptLimitTicket(string missionID)
        {
            CampaignDefinitionInfo campaignDefinitionInfo = GetCampaignForMission(missionID);

            if (campaignDefinitionInfo == null)
                return null;

            return campaignDefinitionInfo.attemptTicket;
        }

        /// <summary>
        /// Checks only the campaigns with ids "c1" and "c2", returning at the first match.
        /// </summary>
        public bool IsMissionUsedByDefaultCampaigns(string missionID)
        {
            foreach (MissionDefinitionInfo mission in GetAllMissions("c1"))
            {
                if (mission.id.Equals(missionID))
                    return true;
            }
            foreach (MissionDefinitionInfo mission in GetAllMissions("c2"))
            {
                if (mission.id.Equals(missionID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The sector id must be valid and the sector must have missions, since Last throws on an
        /// empty sequence; "last" means last in model list order.
        /// </summary>
        public bool IsLastMission(string missionId,string sectorId)
        {
            IEnumerable<MissionDefinitionInfo> missionInfos=GetMissions(sectorId);
            MissionDefinitionInfo lastMission = missionInfos.Last();
            if(lastMission.id==missionId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares against the final mission of the whole campaign, across all sectors, and needs
        /// the mission's campaign to resolve.
        /// </summary>
        public bool IsLastMission(string missionId)
        {
            string campaignId = GetCampaignForMission(missionId).id;
            IEnumerable<MissionDefinitionInfo> missionInfos = GetAllMissions(campaignId);
            MissionDefinitionInfo lastMission = missionInfos.Last();
            if (lastMission.id == missionId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The result is 3 per mission in campaigns "c1" and "c2"; for 10 and 12 missions it is 66.
        /// </summary>
        public int GetTotalNumberOfCampaignStars()
        {
            int maxPossibleScore = 0;
            int maxNumberOfPossibleStars = 0;

            foreach (MissionDefinitionInfo missionDefinitionInfo in GetAllMissions("c1"))
            {
                maxPossibleScore += 3;
                maxNumberOfPossibleStars += missionDefinitionInfo.enemiesPerWave.Count;
            }

            foreach (MissionDefinitionInfo missionDefinitionInfo in GetAllMissions("c2"))
            {
                maxPossibleScore += 3;
                maxNumberOfPossibleStars += missionDefinitionInfo.enemiesPerWave.Count;
            }

            return maxPossibleScore;
        }


        /// <summary>
        /// The index hit is returned directly; a miss still scans the list, which finds nothing
        /// after Read unless the list changed since.
        /// </summary>
        public CampaignDefinitionInfo GetCampaign(string campaignId)
        {
            if (string.IsNullOrEmpty(campaignId))
                return null;
            if(campaignDefinitionsByIdDictionary.ContainsKey(campaignId))
            {
                return campaignDefinitionsByIdDictionary[campaignId];
            }
            return campaignsModel.campaigns.FirstOrDefault(cdi => cdi.id.Equals(campaignId));
        }

        public SectorDefinitionInfo GetSectorInfo(string sectorId)
        {
            if (string.IsNullOrEmpty(sectorId))
                return null;
            if (sectorDefinitionsByIdDictionary.ContainsKey(sectorId))
            {
                return sectorDefinitionsByIdDictionary[sectorId];
            }
            return campaignsModel.sectors.FirstOrDefault(sdi => sdi.id.Equals(sectorId));
        }

        public MissionDefinitionInfo GetMissionInfo(string missionId)
        {
            if (string.IsNullOrEmpty(missionId))
                return null;
            if (missionDefinitionsByIdDictionary.ContainsKey(missionId))
            {
                return missionDefinitionsByIdDictionary[missionId];
            }
            return campaignsModel.missions.FirstOrDefault(sdi => sdi.id.Equals(missionId));
        }

        /// <summary>
        /// Localization keys are a fixed prefix plus the id, e.g. mission "m5" gives
        /// "kLang_Mission.m5".
        /// </summary>
        public static string GetLocKeyForMission(MissionDefinitionInfo mdi)
        {
            return "kLang_Mission." + mdi.id;
        }

        public static string GetLocKeyForMissionDesc(MissionDefinitionInfo mdi)
        {
            return "kLang_Mission_Desc." + mdi.id;
        }

        public static string GetLocKeyForSector(SectorDefinitionInfo sdi)
        {
            return "kLang_Sector." + sdi.id;
        }

        public static string GetLocKeyForSectorDesc(SectorDefinitionInfo sdi)
        {
            return "kLang_Sector_Desc." + sdi.id;
        }

        public static string GetLocKeyForCampaign(CampaignDefinitionInfo cdi)
        {
            return GetLocKeyForCampaign(cdi.id);
        }

        public static string GetLocKeyForCampaign(string campaignID)
        {
            return "kLang_Campaign." + campaignID;
        }

        public static string GetLocKeyForCampaignDesc(CampaignDefinitionInfo cdi)
        {
            return "kLang_Campaign_Desc." + cdi.id;
        }

        public static string GetLocKeyForCampaignReqs(CampaignDefinitionInfo cdi)
        {
            return "kLang_Campaign_Reqs." + cdi.id;
        }

        /// <summary>
        /// Collects the distinct prerequisites of the sector's missions and keeps the last one, in
        /// collection order, that is not itself a mission of this sector. For missions m1
        /// (prerequisite p0) and m2 (prerequisite m1) the list is [p0, m1], and only p0 is
        /// external, so p0's info is returned. With no external prerequisite the id stays empty and
        /// the result is null.
        /// </summary>
        public MissionDefinitionInfo GetMissionThatUnlocksSector(string sectorId)
        {
            IEnumerable<MissionDefinitionInfo> missionInfos=GetMissions(sectorId);
            List<string> idList = new List<string>();
            foreach (MissionDefinitionInfo mI in missionInfos)
            {
                foreach (string preReq in mI.prerequisites)
                {
                    if (!idList.Contains(preReq))
                        idList.Add(preReq);
                }
            }

            string missionId = string.Empty;
            foreach (string id in idList)
            {
                bool isMission = false;
                foreach (MissionDefinitionInfo mI in missionInfos)
                {
                    if (id.Equals(mI.id))
                    {
                        isMission = true;
                        break;
                    }
                }
                if (!isMission)
                    missionId = id;
            }
            MissionDefinitionInfo mInfo = GetMissionInfo(missionId);
            return mInfo;
        }
        
        /// <summary>
        /// Throws for an empty id or a mission whose campaign cannot be resolved.
        /// </summary>
        public string GetNextMission(string missionId)
        {
            if(string.IsNullOrEmpty(missionId))
            {
                throw new Exception("Invalid mission id");
            }

            CampaignDefinitionInfo cdi = GetCampaignForMission(missionId);

            if (cdi == null)
            {
                throw new Exception("Invalid mission id");
            }

            IEnumerable<MissionDefinitionInfo> missionDefinitionInfos =  GetAllMissions(cdi.id);

            int count = missionDefinitionInfos.Count();
            // The loop stops one short of the end so ElementAt(i+1) stays in range; for missions
            // [a, b, c], a gives b and b gives c.
            for (int i = 0; i < count-1; i++)
            {
                MissionDefinitionInfo mdi = missionDefinitionInfos.ElementAt(i);
                if( mdi.id == missionId )
                {
                    return missionDefinitionInfos.ElementAt(i+1).id;
                }
            }
            // Reached when the mission is the campaign's last, or is not found, so c gives c
            // itself.
            return missionDefinitionInfos.Last().id;
        }

        /// <summary>
        /// Returns null when nothing has been recorded for the campaign.
        /// </summary>
        public string GetLastVisitedMissionId(string campaignId)
        {
            if(campaignsModel.lastMissions.ContainsKey(campaignId))
            {
                return campaignsModel.lastMissions[campaignId];
            }
            return null;
        }

        /// <summary>
        /// Ignores empty ids and missions with no resolvable campaign; otherwise it adds or
        /// overwrites the campaign's entry, so only the latest mission is kept.
        /// </summary>
        public void SetLastVisitedMissionId(string missionId)
        {
            if (!string.IsNullOrEmpty(missionId))
            {
                CampaignDefinitionInfo campaign = GetCampaignForMission(missionId);
                string campaignId = campaign != null ? campaign.id : null;
                if(campaignId!=null)
                {
                    if(!campaignsModel.lastMissions.ContainsKey(campaignId))
                    {
                        campaignsModel.lastMissions.Add(campaignId,missionId);
                    }
                    else
                    {
                        campaignsModel.lastMissions[campaignId] = missionId;
                    }
                }
            }
        }

        /// <summary>
        /// Removing an absent or empty id does nothing.
        /// </summary>
        public void ClearLastVisitedMissionId(string campaignId)
        {
            if (!string.IsNullOrEmpty(campaignId))
            {
                if (campaignsModel.lastMissions.ContainsKey(campaignId))
                {
                    campaignsModel.lastMissions.Remove(campaignId);
                }
            }
        }

        //Maximum possible Number of stars this campaign can earn
        public int GetNumberOfStars(string campaignId)
        {
            int noOfMissions = 0;

            CampaignDefinitionInfo campaignDefinitionInfo = GetCampaign(campaignId);
            // Follows the nextDifficulty chain and adds up the missions of every campaign on it;
            // the loop ends only when a campaign has no nextDifficulty or names an id that does
            // not resolve. For a 10-mission campaign whose next difficulty also has 10 missions,
            // the result is 20 * 3 = 60.
            while (campaignDefinitionInfo != null)
            {
                IEnumerable<SectorDefinitionInfo> sectorDefinitionInfos = GetSectors(campaignDefinitionInfo.id);
                foreach (SectorDefinitionInfo sectorDefinitionInfo in sectorDefinitionInfos)
                {
                    IEnumerable<MissionDefinitionInfo> missionDefinitionInfos = GetMissions(sectorDefinitionInfo.id);
                    noOfMissions += missionDefinitionInfos.Count();
                }

                if (!string.IsNullOrEmpty(campaignDefinitionInfo.nextDifficulty))
                {
                    campaignDefinitionInfo = GetCampaign(campaignDefinitionInfo.nextDifficulty);
                }
                else
                {
                    campaignDefinitionInfo = null;
                }
            }

            return noOfMissions * 3;
        }

        public void LoadDefinitionsFromLocal(Action<string> completeCallback)
        {
            // Loads the "CampaignDefinitions" text asset from Resources and calls the callback
            // synchronously with its text before returning; the asset must exist.
            var campaignDefinitions = Resources.Load("CampaignDefinitions", typeof(TextAsset)) as TextAsset;
            completeCallback(campaignDefinitions.text);
        }

        public void Read(string txt, string newVersion)
        {
            // The whole model is replaced, so any lastMissions entries held in the previous model
            // are replaced by those in the text.
            campaignsModel = JsonMapper.ToObject<CampaignsModel>(txt);
            this.version = newVersion;

            // Each index is cleared before it is refilled so that ids from the previous text do
            // not remain; a duplicate id within one list makes Dictionary.Add throw, leaving that
            // index and any later ones partly filled.
            missionDefinitionsByIdDictionary.Clear();
            foreach (MissionDefinitionInfo missionDefinition in campaignsModel.missions)
            {
                missionDefinitionsByIdDictionary.Add(missionDefinition.id, missionDefinition);
            }

            sectorDefinitionsByIdDictionary.Clear();
            foreach (SectorDefinitionInfo missionDefinition in campaignsModel.sectors)
            {
                sectorDefinitionsByIdDictionary.Add(missionDefinition.id, missionDefinition);
            }

            campaignDefinitionsByIdDictionary.Clear();
            foreach (CampaignDefinitionInfo missionDefinition in campaignsModel.campaigns)
            {
                campaignDefinitionsByIdDictionary.Add(missionDefinition.id, missionDefinition);
            }
        }

        public string GetVersion()
        {
            return version;
        }
    }
}
