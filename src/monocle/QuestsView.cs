using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The quest list: one QuestItemOrg row per quest the player may see now, sorted so claimable
    /// quests come first. Rows reach the services and signals through this view.
    /// </summary>
    public class QuestsView : View, IGameComponent<NoParams>, HideableGameComponent
    {
        /// <summary>
        /// Whether the player has a quest row selected (expanded) or not.
        /// </summary>
        public enum QuestDisplayMode
        {
            NoSelection,
            QuestSelected
        }

        [SerializeField]
        private QuestItemOrg questItemPrefab;

        [SerializeField]
        private Transform contentParent;

        [Inject] public PlayerService playerService { get; set; }
        [Inject] public QuestDefinitionService questDefinitionService { get; set; }
        [Inject] public QuestRulesService questRulesService { get; set; }
        [Inject] public PvPRulesService pvpRulesService { get; set; }
        [Inject] public FtueManagerService ftueManagerService { get; set; }
        [Inject] public TimeService timeService { get; set; }
        [Inject] public IServerService serverService { get; set; }
        [Inject] public ClaimQuestCommandSignal<ClaimQuestCommandParams> claimQuestCommandSignal { get; set; }
        [Inject] public NavigateDeepLinkSignal<string, IViewParams> navigateDeepLinkSignal { get; set; }
        [Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        private readonly List<QuestItemOrg> questItems = new List<QuestItemOrg>();
        private QuestItemOrg selectedItem;

        public QuestDisplayMode GetDisplayMode()
        {
            return selectedItem == null ? QuestDisplayMode.NoSelection : QuestDisplayMode.QuestSelected;
        }

        public void Show(NoParams ignored = null)
        {
            gameObject.SetActive(true);
            Refresh();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }

        /// <summary>
        /// Rebuilds the rows from the quests the player may see now, then sorts them.
        /// </summary>
        public void Refresh()
        {
            string selectedQuestID = selectedItem == null ? null : selectedItem.GetQuestInfo().id;
            selectedItem = null;

            foreach (QuestItemOrg item in questItems)
            {
                Destroy(item.gameObject);
            }
            questItems.Clear();

            if (playerService == null || questDefinitionService == null)
            {
                return;
            }

            foreach (QuestDefinitionInfo quest in GetShownQuests())
            {
                QuestItemOrg item = Instantiate(questItemPrefab, contentParent);
                item.timeService = timeService;
                item.onButtonPressed = OnQuestItemPressed;
                item.Populate(this, questDefinitionService, quest, playerService.GetQuestProgressInfo(quest.id));
                item.ShowHighlight(false);
                questItems.Add(item);
            }

            questItems.Sort();
            for (int i = 0; i < questItems.Count; i++)
            {
                questItems[i].transform.SetSiblingIndex(i);
                if (selectedQuestID != null && questItems[i].GetQuestInfo().id == selectedQuestID)
                {
                    SelectItem(questItems[i]);
                }
            }
        }

        /// <summary>
        /// Position of the row in the sorted list, or -1 when it is not listed.
        /// </summary>
        public int GetIndexOfQuestItem(QuestItemOrg item)
        {
            return questItems.IndexOf(item);
        }

        /// <summary>
        /// Called as a claim is dispatched; the claimed row loses its selection.
        /// </summary>
        public void QuestWasClaimed(QuestDefinitionInfo quest)
        {
            if (selectedItem != null && selectedItem.GetQuestInfo() == quest)
            {
                SelectItem(null);
            }
        }

        /// <summary>
        /// The quests listed: available to the player, not guild task rewards (the guild view
        /// lists those), daily and event quests only from the unlock level on, day-of-week quests
        /// only on their weekdays, event quests only while their event runs.
        /// </summary>
        private IEnumerable<QuestDefinitionInfo> GetShownQuests()
        {
            bool dailyAndEventUnlocked = questRulesService == null
                || playerService.GetPlayerLevel() >= questRulesService.GetDailyAndEventUnlockLevel();

            // resetsOnWeekdays numbers Monday 1 to Sunday 7.
            int dayOfWeek = TimeService.WeekdayNumber(timeService.s.time);

            return questDefinitionService.GetValidQuestDefinitions().Where(q =>
            {
                QuestType type = q.GetQuestType();
                if (type == QuestType.GUILD_TASK_REWARD)
                {
                    return false;
                }
                if (!dailyAndEventUnlocked && type != QuestType.EPIC)
                {
                    return false;
                }
                if (type == QuestType.DAY_OF_WEEK_RECURRING && q.resetsOnWeekdays != null && q.resetsOnWeekdays.Count > 0
                    && !q.resetsOnWeekdays.Contains(dayOfWeek))
                {
                    return false;
                }
                if (type == QuestType.EVENT && (!questDefinitionService.HasEventStarted(q) || questDefinitionService.HasEventEnded(q)))
                {
                    return false;
                }
                return true;
            }).ToList();
        }

        /// <summary>
        /// Tapping a row selects it; tapping the selected row again clears the selection.
        /// </summary>
        private void OnQuestItemPressed(QuestItemOrg item)
        {
            SelectItem(item == selectedItem ? null : item);
        }

        private void SelectItem(QuestItemOrg item)
        {
            if (selectedItem != null)
            {
                selectedItem.ShowHighlight(false);
            }
            selectedItem = item;
            if (selectedItem != null)
            {
                selectedItem.ShowHighlight(true);
            }
        }
    }
}
