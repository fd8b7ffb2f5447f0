/*
 * Displays one inbox entry as a selectable row. PopulateFromInboxItem stores the item and time
 * service, fills the labels and turns the selection highlight off. PopulateLabels measures the
 * time left until expiry against the time service's current time, and returns false without
 * touching the labels once that time has passed. A button press plays a UI click and passes this
 * row to any attached onButtonPressed delegate.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class InboxItemOrg : MonoBehaviour
	{
		public Action<InboxItemOrg> onButtonPressed;

		private InboxItemInfo inboxItemInfo;
		[SerializeField]
		private TMP_Text messageLabel;

		[SerializeField]
		private TMP_Text senderLabel;

		[SerializeField]
		private TMP_Text sentTimeLabel;

		[SerializeField]
		private TMP_Text expireTimeLabel;

		[SerializeField]
		private Image selectedSpriteImage;

		private TimeService timeService;

		public void PopulateFromInboxItem(InboxItemInfo iii, TimeService time)
		{
			inboxItemInfo = iii;
			timeService = time;

			PopulateLabels();

			ShowHighlight(false);
		}

		public bool PopulateLabels()
		{
			if (inboxItemInfo != null)
			{
				// Staying zero for items without an expiry date lets them pass the expiry check
				// and get an empty expire label.
				TimeSpan ts = TimeSpan.Zero;
				if (inboxItemInfo.dateExpires.HasValue)
				{
					// For example, an expiry 2 days, 3 hours and 15 minutes ahead gives the label
					// " 2d 3h 15m", with a leading space.
					ts = inboxItemInfo.dateExpires.Value - timeService.s.time;
				}

				//if ts has negatives, don't make an item for this
				if (ts.TotalSeconds < 0)
				{
					return false;
				}

				messageLabel.text = LocalizationManager.GetInstance().GetString(inboxItemInfo.titleTextLocKey, inboxItemInfo.titleTextLocParams);

				senderLabel.text = LocalizationManager.GetInstance().GetString(inboxItemInfo.senderLocKey, inboxItemInfo.senderLocParams);

				sentTimeLabel.text = inboxItemInfo.datePosted.ToShortDateString();
				// A span of exactly zero clears the label, the same as having no expiry date.
				if (ts.TotalSeconds > 0)
				{
					expireTimeLabel.text = string.Empty;

					expireTimeLabel.text += " " + ts.Days + "d";
					expireTimeLabel.text += " " + ts.Hours + "h";
					expireTimeLabel.text += " " + ts.Minutes + "m";
				}
				else
				{
					expireTimeLabel.text = string.Empty;
				}
			}

			// Also returns true when no item is set, leaving the labels unchanged.
			return true;
		}

		public void ShowHighlight(bool show)
		{
			selectedSpriteImage.gameObject.SetActive(show);
		}

		public InboxItemInfo GetInboxItemInfo() { return inboxItemInfo; }

		public void OnItemButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			// With no listener attached, a press only plays the sound.
			if (onButtonPressed != null)
			{
				onButtonPressed(this);
			}
		}
	}
}
