/*
 * Keeps the quest definitions loaded from JSON and answers queries over them: lookup by ID or
 * index, filtering by the player's availability requirements, choosing guild task reward quests
 * for the current weekday, and building localized descriptions. The filtering and choosing methods
 * ask the injected player, FTUE, time, card and campaign services for current state, so those
 * services must be injected before such calls. GetValidQuestDefinitions runs each quest's ID
 * through DoesPlayerMeetAvailablityRequirements, which looks the definition up again by ID. Read
 * swaps in a new model, so results depend on the latest read.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle {
	public class QuestDefinitionService {
		/** FIELDS */
		protected string version;
		protected QuestDefinitionModel questDefinitionModel = new QuestDefinitionModel ();

		/** CONSTRUCTORS */
		public QuestDefinitionService() {

		}

		/** INJECTS */
		[Inject]
		public TimeService timeService { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public FtueManagerService ftueManagerService { get; set; }

		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }

		[Inject]
		public CampaignsService campaignsService { get; set; }

		/** FUNCTIONS */
        public void Read(string json, string newVersion) {
			questDefinitionModel = LitJson.JsonMapper.ToObject<QuestDefinitionModel>(json);
			version = newVersion;
        }

        public string GetVersion() {
            return version;
        }

        public IEnumerable<QuestDefinitionInfo> GetValidQuestDefinitions() {
            // Where is evaluated lazily, so the requirement checks run again on each enumeration
            // against the player's state at that moment. With duplicate IDs, the requirements of
            // the first quest having that ID are checked.
            return questDefinitionModel.quests.Where(q => DoesPlayerMeetAvailablityRequirements(q.id));
        }

		public QuestDefinitionInfo GetValidQuestTaskRewardDefinition() {
			// First pass: the first guild task reward quest, in definition order, that the player
			// has not claimed but can claim wins, whatever the weekday.
			List<QuestDefinitionInfo> questTaskRewardsList =  questDefinitionModel.quests.Where(q => q.GetQuestType() == QuestType.GUILD_TASK_REWARD).ToList();
			foreach (QuestDefinitionInfo questInfo in questTaskRewardsList) {
				if (!playerService.HasClaimedQuest(questInfo.id) && playerService.CanClaimQuest(questInfo.id)) {
					return questInfo;
				}
			}

			int tDay = (int)timeService.s.time.DayOfWeek;
			// DayOfWeek puts Sunday at 0; mapping it to 7 gives Monday 1 through Sunday 7, so
			// Sunday matches a resetsOnWeekdays entry of 7.
			tDay = (tDay == 0) ? 7 : tDay;

			// Second pass: a quest with no weekday list, or one naming today, qualifies, and the
			// first unclaimed one is returned even if it cannot be claimed yet.
			questTaskRewardsList
				= questDefinitionModel.quests
					.Where(q => q.GetQuestType() == QuestType.GUILD_TASK_REWARD)
					.Where(q => q.resetsOnWeekdays == null || q.resetsOnWeekdays.Count < 1 || q.resetsOnWeekdays.Contains(tDay))
					.ToList();

			foreach (QuestDefinitionInfo questInfo in questTaskRewardsList) {
				if (!playerService.HasClaimedQuest(questInfo.id)) {
					return questInfo;
				}
			}

			// No unclaimed guild task reward quest exists for today, so callers must handle null.
			return null;
		}

		public List<QuestDefinitionInfo> GetAllQuestTaskRewardDefinitions() {
			int tDay = (int)timeService.s.time.DayOfWeek;
			tDay = (tDay == 0) ? 7 : tDay;

			// Uses the same weekday filter as the second pass above, but ignores claim state and
			// returns every match.
			List<QuestDefinitionInfo> questTaskRewardsList
			= questDefinitionModel.quests
				.Where(q => q.GetQuestType() == QuestType.GUILD_TASK_REWARD)
				.Where(q => q.resetsOnWeekdays == null || q.resetsOnWeekdays.Count < 1 || q.resetsOnWeekdays.Contains(tDay))
				.ToList();

			return questTaskRewardsList;
		}

        public int GetNumQuests() 
        {
			// A null model gives 0 instead of throwing.
			if( questDefinitionModel != null )
            {
				return questDefinitionModel.quests.Count;
            } else
            {
                return 0;
            }
        }

		public QuestDefinitionInfo GetQuestDefinition(string questID)
		{
			// Linear search with exact string comparison; the first definition with a matching ID
			// wins, and an unknown ID gives null.
			foreach(QuestDefinitionInfo questDefinition in questDefinitionModel.quests)
			{
				if( questDefinition.id.Equals(questID) )
				{
					return questDefinition;
				}
			}

			return null;
		}

        public QuestDefinitionInfo GetQuestDefinition(int index)
        {
			if (questDefinitionModel == null) { return null; }
            // Out-of-range indexes give null rather than an exception.
            if (index < 0 || index >= questDefinitionModel.quests.Count) { return null; }
            return questDefinitionModel.quests[index];
        }

        public List<QuestDefinitionInfo> GetQuestDefinitions()
        {
            // The model's own list is returned, so changes a caller makes to it change the loaded
            // definitions.
            return questDefinitionModel.quests;
        }

		public List<QuestDefinitionInfo> GetQuestDefinitions(Predicate<QuestDefinitionInfo> predicate)
		{
			// FindAll builds a new list; a missing model or quest list yields an empty list.
			if (questDefinitionModel == null || (questDefinitionModel.quests) == null) {
				return new List<QuestDefinitionInfo>();
			}

			return questDefinitionModel.quests.FindAll (predicate); 
		}

        public string GetLocalizedDescription(QuestDefinitionInfo quest)
        {
            // Values are added in the order the localized description expects its placeholders, so
            // reordering the Add calls changes the text.
            List<string> parameters = new List<string>();
            switch (quest.trigger.GetQuestTriggerType())
            {
            case QuestTriggerType.Campaign_CompleteMission:
            case QuestTriggerType.Campaign_WinMission:
                if (quest.trigger.parameters.ContainsKey("missionID"))
                {
                    string missionID = quest.trigger.parameters["missionID"].ToString();
                    MissionDefinitionInfo mission = campaignsService.GetMissionInfo(missionID);
                    // An unknown mission yields "???" instead of a localized mission name.
                    parameters.Add(mission == null ? "???" : LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mission)));
                }
                break;
            case QuestTriggerType.Combat_DefeatEnemies:
                // The completion count comes first, before the enemy name.
                parameters.Add(quest.completedAt.ToString());
                if (quest.trigger.parameters.ContainsKey("enemyCardID"))
                {
                    string enemyCardID = quest.trigger.parameters["enemyCardID"].ToString();
                    CardDefinitionInfo card = cardDefinitionService.GetCardDefinition(enemyCardID);
                    parameters.Add(card == null ? "???" : LocalizationManager.GetInstance().GetString(card.GetLocKeyForName()));
                }
                break;
            case QuestTriggerType.Combat_WinWithSquadType:
                // This trigger needs a "tag" parameter; the indexer throws if the key is absent.
                parameters.Add(quest.trigger.parameters["tag"].ToString());
                break;
            case QuestTriggerType.Cards_CollectAtEvoLevel:
                parameters.Add(quest.completedAt.ToString());
                parameters.Add(quest.trigger.parameters["cardEvoLevel"].ToString());
                break;
            case QuestTriggerType.Cards_CollectAtLevel:
                parameters.Add(quest.completedAt.ToString());
                parameters.Add(quest.trigger.parameters["cardLevel"].ToString());
                break;
            case QuestTriggerType.Cards_CollectOfType:
            case QuestTriggerType.Cards_LevelUp:
                parameters.Add(quest.completedAt.ToString());
                break;
            case QuestTriggerType.Inv_EarnCurrency:
            case QuestTriggerType.Inv_SpendCurrency:
                // Currency amounts go through FormatLargeNumber, while every other count uses
                // plain ToString.
                parameters.Add(MonocleGameConstants.FormatLargeNumber(quest.completedAt));
                parameters.Add(quest.trigger.parameters["currencyName"].ToString());
                break;
			case QuestTriggerType.Guild_NumMembers:
				parameters.Add(quest.trigger.parameters["quantity"].ToString());
				break;
				case QuestTriggerType.Campaign_CompleteNumberOfMissions:
				case QuestTriggerType.Combat_AnyBattle:
				case QuestTriggerType.Equipment_Any:
				case QuestTriggerType.Equipment_Full:
				case QuestTriggerType.Player_ReachLevel:
				case QuestTriggerType.PvP_WinBattle:
				case QuestTriggerType.PvP_DoBattle:
				case QuestTriggerType.PvP_IslandEarnPromotion:
				case QuestTriggerType.Daily_Quests_Complete:
				case QuestTriggerType.Store_OpenPacksOfType:
				case QuestTriggerType.Campaign_WinNumberOfMissions:
					// These triggers need only the completion count.
					string resVal = quest.completedAt.ToString();
					parameters.Add(resVal);
                    break;
                default:
                    // Unlisted trigger types pass no parameters to the localization lookup.
                    break;
            }

            return LocalizationManager.GetInstance().GetString(quest.description, parameters);
        }
        
        public bool HasEventEnded(QuestDefinitionInfo questDefinitionInfo)
        {
            DateTime? endDate = questDefinitionInfo.GetEventEnd();
            if (endDate != null)
            {
                // The check is inclusive: at exactly the end time the event counts as ended. A
                // quest with no end date never ends.
                return endDate != null && timeService.s.time >= endDate;
            }
            return false;
        }

        public bool HasEventStarted(QuestDefinitionInfo questDefinitionInfo)
        {
            DateTime? startDate = questDefinitionInfo.GetEventStart();
            if (startDate != null)
            {
                // Inclusive like HasEventEnded; a quest with no start date is treated as not
                // started.
                return startDate != null && timeService.s.time >= startDate;
            }
            return false;
        }

        public bool DoesPlayerMeetAvailablityRequirements(string questID)
        {
            QuestDefinitionInfo definition = GetQuestDefinition(questID);
            // All requirements must pass: the first failure returns false, and a quest with no
            // requirements is available.
            foreach (QuestAvailabilityRequirement requirement in definition.availabilityRequirements)
            {
                switch(requirement.GetQuestAvailabilityRequirementsType())
                {
                case QuestAvailabilityRequirementsType.PlayerHasLevel:
                    // If the parameter key is absent the requirement is skipped and passes; most
                    // of the cases below share this rule.
                    if (requirement.parameters.ContainsKey("minLevel"))
                    {
                        // int.Parse throws a FormatException if the configured value is not a
                        // whole number.
                        int level = int.Parse(requirement.parameters["minLevel"].ToString());
                        if (playerService.GetPlayerLevel() < level)
                        {
                            return false;
                        }
                    }
                    break;
				case QuestAvailabilityRequirementsType.PlayerDoesNotExceedLevel:
                    if (requirement.parameters.ContainsKey("maxLevel"))
                    {
                        int level = int.Parse(requirement.parameters["maxLevel"].ToString());
						// Compared against the player's daily quest level, not GetPlayerLevel as
						// in the minimum-level case.
						if (playerService.GetPlayerDailyQuestLevel() > level)
                        {
                            return false;
                        }
                    }
                    break;
                case QuestAvailabilityRequirementsType.PlayerHasGuild:
		            if (!playerService.HasGuild())
		            {
			            return false;
		            }
                    break;
                case QuestAvailabilityRequirementsType.PlayerHasCard:
                    if (requirement.parameters.ContainsKey("cardID"))
                    {
                        string cardID = requirement.parameters["cardID"].ToString();
                        if (!playerService.PlayerHasCard(cardID))
                        {
                            return false;
                        }
                    }
                    break;
                case QuestAvailabilityRequirementsType.PlayerHasQtyOfCardsOfType:
                    string cardType = string.Empty;
                    // Quantity falls back to 0 when it is not given, and a missing or empty card
                    // type makes the requirement pass.
                    int quantity = 0;
                    if (requirement.parameters.ContainsKey("cardType"))
                    {
                        cardType = requirement.parameters["cardType"].ToString();
                    }
                    if (requirement.parameters.ContainsKey("quantity"))
                    {
                        quantity = int.Parse(requirement.parameters["quantity"].ToString());
                    }
                    if (!string.IsNullOrEmpty(cardType) && playerService.GetQuantityOfCardType(cardType) < quantity)
                    {
                        return false;
                    }
                    break;
                case QuestAvailabilityRequirementsType.PlayerHasCompletedQuest:
                    if (requirement.parameters.ContainsKey("questID"))
                    {
                        string questIDRequirement = requirement.parameters["questID"].ToString();
                        if (!playerService.HasCompletedQuest(questIDRequirement))
                        {
                            return false;
                        }
                    }
                    break;
                case QuestAvailabilityRequirementsType.PlayerHasCompletedMission:
                    if (requirement.parameters.ContainsKey("missionID"))
                    {
                        string missionIDRequirement = requirement.parameters["missionID"].ToString();
                        if (!playerService.HasCompletedMission(missionIDRequirement))
                        {
                            return false;
                        }
                    }
                    break;
                case QuestAvailabilityRequirementsType.PlayerInFTUEVariant:
                    if (requirement.parameters.ContainsKey("variants"))
                    {
                        string variantIds = requirement.parameters["variants"].ToString().Trim();
                        // Only the whole string is trimmed, so entries are compared exactly; with
                        // "a, b" the second entry is " b" with its leading space.
                        string[] variantsArray = variantIds.Split(',');
                        string myVariant = ftueManagerService.GetFtueVariant();
                        bool variantMatched = false;
                        // An empty variant for the player never matches, so such a requirement
                        // fails.
                        if (!String.IsNullOrEmpty(myVariant))
                        {
                            foreach (string variant in variantsArray)
                            {
                                if (myVariant.Equals(variant))
                                {
                                    // A matching FTUE variant passes this requirement; any
                                    // requirements listed after this one are still checked.
                                    variantMatched = true;
                                }
                            }
                        }
                        if (!variantMatched)
                        {
                            return false;
                        }
                    }
                    break;
                case QuestAvailabilityRequirementsType.EventIsActive:
                    // An EventIsActive requirement always makes the quest unavailable here, as an
                    // unrecognized requirement type does.
                    return false;
                case QuestAvailabilityRequirementsType.UNKNOWN:
                    return false;
                }
            }
            return true;
        }
    }
}
