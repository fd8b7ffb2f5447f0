/*
 * A debug row for one quest. SetQuestInfo stores the quest's definition and progress, fills the
 * labels and toggles the buttons. Each button handler passes this row to its assigned callback, so
 * the owner applies the change and can read the stored infos back through the getters.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	public class QuestItemDebugOrg : MonoBehaviour
    {
		[SerializeField]
		private Text questDescLabel				= null;

		[SerializeField]
		private Text questProgressLabel			= null;

		[SerializeField]
		private Button questDecrementButton		= null;

		[SerializeField]
		private Button questIncrementButton		= null;

		private QuestDefinitionInfo questDefinitionInfo = null;

		private QuestProgressInfo questProgressInfo = null;

		/// <summary>
		/// Optional callbacks assigned by the owner; a null callback makes its button do nothing.
		/// </summary>
		public Action<QuestItemDebugOrg> onResetButtonPressed		= null;
		public Action<QuestItemDebugOrg> onDecrementButtonPressed	= null;
		public Action<QuestItemDebugOrg> onIncrementButtonPressed	= null;


		public void SetQuestInfo(QuestDefinitionService questDefinitionService, QuestDefinitionInfo qdi, QuestProgressInfo qpi)
        {
			questDefinitionInfo		= qdi;
			questProgressInfo		= qpi;

			questDescLabel.text		= questDefinitionService.GetLocalizedDescription(qdi);
			questProgressLabel.text	= "No Progress";

			// The buttons are re-shown on every call, so a reused row is reset before the progress
			// state hides them again.
			questDecrementButton.gameObject.SetActive(true);
			questIncrementButton.gameObject.SetActive(true);

			// Claimed outranks completed, which outranks partial progress. Null progress or zero
			// progress keeps "No Progress" with both buttons visible. For example, progress 3
			// toward completedAt 10 shows "3/10".
			if(questProgressInfo != null)
			{
				if(questProgressInfo.isClaimed)
				{
					questProgressLabel.text = "Claimed!";

					questDecrementButton.gameObject.SetActive(false);
					questIncrementButton.gameObject.SetActive(false);
				}
				else
				if(questProgressInfo.isCompleted)
				{
					questProgressLabel.text = "Completed!";

					questDecrementButton.gameObject.SetActive(false);
					questIncrementButton.gameObject.SetActive(false);
				}
				else
				if(questProgressInfo.progress > 0)
				{
					questProgressLabel.text = questProgressInfo.progress + "/" + qdi.completedAt;
				}
			}
		}



		public QuestDefinitionInfo GetQuestInfo()
		{
			return questDefinitionInfo;
		}


		
		public QuestProgressInfo GetQuestProgressInfo()
		{
			return questProgressInfo;
		}

		

		public void OnResetButton()
		{		
			if(onResetButtonPressed != null)
			{
				onResetButtonPressed(this);
			}
		}

		public void OnIncrementButton()
		{
			if(onIncrementButtonPressed != null)
			{
				onIncrementButtonPressed(this);
			}
		}

		public void OnDecrementButton()
		{
			if(onDecrementButtonPressed != null)
			{
				onDecrementButtonPressed(this);
			}
		}
	}
}
