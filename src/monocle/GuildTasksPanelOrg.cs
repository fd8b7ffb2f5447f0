/*
 * Builds the guild tasks screen: today's task quests with their guild point rewards and deep
 * links, a read-only list of tomorrow's tasks, and the reward panel for the current task quest
 * passed to Show. Both lists come from the same quest filter, applied once for today's weekday and
 * once for the next. Show stores the GuildView that PopulateTimerLabel needs. While the panel is
 * active, Update then refreshes the reset countdown and the claimable reward badge about once a
 * second.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class GuildTasksPanelOrg : MonoBehaviour
	{
		[SerializeField]
		GuildTaskItemOrg guildTaskItemOrgPrefab;

		[SerializeField]
		RectTransform scrollArea;

		[SerializeField]
		GuildTaskItemOrg guildTaskItemTomorrowPrefab;

		[SerializeField]
		RectTransform tomorrowScrollArea;

		/// <summary>
		/// Holds only today's rows; the tomorrow rows are never added here.
		/// </summary>
		List<GuildTaskItemOrg> tasks = new List<GuildTaskItemOrg>();

		[SerializeField]
		TMP_Text progressText;

		[SerializeField]
		TMP_Text timeLeftText;

		[SerializeField]
		Image rewardIconImage;

		[SerializeField]
		TMP_Text rewardQuantityText;

		[SerializeField]
		Button claimRewardButton;

		[SerializeField]
		ButtonBadgeOrg claimRewardButtonBadge;

		/// <summary>
		/// Seconds until the next label refresh; because it starts at zero, the first Update
		/// refreshes at once.
		/// </summary>
		float timeLeftTimer;

		GuildView parentGuildView;

		QuestDefinitionInfo currentQuestTaskReward;

		public void Show(GuildView parentView, QuestDefinitionInfo currentTask)
		{
			parentGuildView = parentView;
			currentQuestTaskReward = currentTask;
			
			for(int i = 0; i < scrollArea.transform.childCount; i++)
			{
				Destroy(scrollArea.transform.GetChild(i).gameObject);
			}
			for(int i = 0; i < tomorrowScrollArea.transform.childCount; i++)
			{
				Destroy(tomorrowScrollArea.transform.GetChild(i).gameObject);
			}
			
			tasks.Clear();

			gameObject.SetActive(true);

			int day = ((int)parentView.timeService.s.time.DayOfWeek);
			
			// DayOfWeek counts Sunday as 0, so this numbers days 1 for Monday through 7 for
			// Sunday, the scheme matched against resetsOnWeekdays.
			day = (day == 0) ? 7 : day;
			
			// A task appears on a day when its weekday list is null, empty, or contains that day
			// number.
			parentView.questService.GetValidQuestDefinitions().Where(q => q.GetQuestType() == QuestType.TASK).Where(q => q.resetsOnWeekdays == null || q.resetsOnWeekdays.Count<1 || q.resetsOnWeekdays.Contains(day)).ToList().ForEach(q =>
		   		{
					GuildTaskItemOrg item = (GuildTaskItemOrg)Instantiate(guildTaskItemOrgPrefab);
					int guildPoints = 0;
					// Guild points are the sum of every GuildPoint entry across all reward lists;
					// entries of 10 and 5 give 15, and a quest with none shows 0.
					q.rewards.entries.ForEach(e => {
						e.ForEach(l => {
							if(l.itemName.Equals("GuildPoint"))
								guildPoints += l.itemQuantity;
						});
					});

			   		string description = parentView.questService.GetLocalizedDescription(q);

					bool hasDeepLink = !string.IsNullOrEmpty(q.deepLinkTarget);
					string questReward = LocalizationManager.GetInstance().GetString("kLang_Guild.Points", guildPoints.ToString());
					
					// The closure captures q, so each row navigates to its own quest's deep link
					// target.
					item.Populate(questReward, description, hasDeepLink, (x) => {
						GoForTaskDeepLink(q.deepLinkTarget);
					});
					
			   		item.transform.SetParent(scrollArea, false);
					item.transform.localScale = Vector2.one;

					tasks.Add(item);
		   		});

			day++; 

			// Wraps forward to the next day, so Sunday 7 becomes 8 and then Monday 1.
			day = (day > 7) ? 1 : day;
			
		   	// A header row is placed above the tomorrow quest rows.
		   	GuildTaskItemOrg tomorrowItem = (GuildTaskItemOrg)Instantiate(guildTaskItemTomorrowPrefab);
			tomorrowItem.Populate(null, LocalizationManager.GetInstance().GetString("kLang_Guild.TomorrowsTasks"), false, null);
			tomorrowItem.transform.SetParent(tomorrowScrollArea, false);
			tomorrowItem.transform.localScale = Vector2.one;

			parentView.questService.GetValidQuestDefinitions().Where(q => q.GetQuestType() == QuestType.TASK).Where(q => q.resetsOnWeekdays == null || q.resetsOnWeekdays.Count<1 || q.resetsOnWeekdays.Contains(day)).ToList().ForEach(q =>
		   		{
					GuildTaskItemOrg item = (GuildTaskItemOrg)Instantiate(guildTaskItemTomorrowPrefab);
					int guildPoints = 0;
					q.rewards.entries.ForEach(e => {
						e.ForEach(l => {
							if(l.itemName.Equals("GuildPoint"))
								guildPoints += l.itemQuantity;
						});
					});
			   		// Tomorrow's rows merge the points and the description into one text and get
			   		// no deep link.
			   		string description = LocalizationManager.GetInstance().GetString("kLang_Guild.Points", guildPoints.ToString());
			   		description = description + "\n" + parentView.questService.GetLocalizedDescription(q);
					item.Populate(null, description, false, null);
			   		item.transform.SetParent(tomorrowScrollArea, false);
					item.transform.localScale = Vector2.one;
		   		});

			if(currentQuestTaskReward != null)
			{
				progressText.text = parentGuildView.playerService.GetQuestProgressInfo(currentQuestTaskReward.id).progress + " / " + currentQuestTaskReward.completedAt;
				// The icon and quantity come only from the first entry of the first reward list.
				LootTableEntryInfo entryInfo = currentQuestTaskReward.rewards.entries[0][0];
				string iconName = parentView.playerService.GetIconNameForInventoryItem(entryInfo.itemName);
				Sprite iconSprite = parentView.assetsMgtService.GetIcon(iconName);
				if(iconSprite != null)
				{
					rewardIconImage.gameObject.SetActive(true);
					rewardIconImage.sprite = iconSprite;
				}
				rewardQuantityText.text = MonocleGameConstants.FormatLargeNumber(entryInfo.itemQuantity);
				claimRewardButton.gameObject.SetActive(true);
				claimRewardButton.interactable = parentView.playerService.CanClaimQuest(currentQuestTaskReward.id);
			}
			else
			{
				progressText.text = LocalizationManager.GetInstance().GetString("kLang_Guild.TaskCompleted");
				rewardIconImage.gameObject.SetActive(false);
				claimRewardButton.gameObject.SetActive(false);
				rewardQuantityText.text = string.Empty;
			}

			PopulateTimerLabel();
		}

		public void GoForTaskDeepLink(string deepLink)
		{
			parentGuildView.navigateDeepLinkSignal.Dispatch(deepLink, null);
		}

		public void Update()
		{
			// Counts down real frame time so the label refreshes once per second rather than every
			// frame.
			timeLeftTimer -= Time.deltaTime;
			if(timeLeftTimer <= 0)
			{
				timeLeftTimer = 1f;
				PopulateTimerLabel();
			}
		}

		void PopulateTimerLabel()
		{
			// Skips the refresh until Show has set the parent view.
			if(parentGuildView != null)
			{
				TimeSpan timeLeft = parentGuildView.timeService.GetTimeLeftTillNextReset(24, 1);
				// Only the Hours and Minutes parts of the TimeSpan are shown, so whole days drop
				// out; 1 day 2 hours 5 minutes reads as 2 h 5 m.
				string timeStr = string.Format("{0:D} h {1:D} m", timeLeft.Hours, timeLeft.Minutes);
				timeLeftText.text = LocalizationManager.GetInstance().GetString("kLang_Guild.TaskTimeLeft", new List<string>{timeStr});

				claimRewardButtonBadge.SetValue(parentGuildView.playerService.CountClaimableQuestRewards(), true);
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
