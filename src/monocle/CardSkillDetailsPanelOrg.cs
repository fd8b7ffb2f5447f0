/*
 * Fills a fixed set of skill list items from the card's skills in order, with each skill's unlock
 * state, level and upgrade count, and passes skill button taps up to the card details panel.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class CardSkillDetailsPanelOrg : MonoBehaviour
	{
		[SerializeField]
		private CardSkillListItemOrg[] cardSkillListItems;

		private CardDetailsPanelOrg cardDetailsViewParent;

		public void Populate(CardDetailsPanelOrg parent, CardDefinitionInfo cardDefinitionInfo, CardStateInfo cardStateInfo)
		{
			cardDetailsViewParent = parent;
			int skillCounter = 0;

			// skillCounter always equals i here; skills past the number of list items are skipped.
			for (int i = 0; i < cardDefinitionInfo.skillsList.Count; i++)
			{
				SkillDefinitionInfo currentSkill = cardDefinitionInfo.skillsList[i];
				bool skillUnlocked = cardDetailsViewParent.GetParentView().cardRulesService.IsSkillUnlockedForCard(currentSkill, cardStateInfo);
				int skillLevel = 0;
				int skillUpgraded = 0;

				// Level and upgrade count stay 0 when there is no card state.
				if (cardStateInfo != null)
				{
					skillLevel = cardStateInfo.GetSkillLevel(currentSkill);
					skillUpgraded = parent.GetParentView().playerService.CountSkillUpgrades(cardStateInfo, currentSkill);
				}

				if (skillCounter < cardSkillListItems.Length)
				{
					cardSkillListItems[skillCounter].gameObject.SetActive(true);

					cardSkillListItems[skillCounter].Populate(this, currentSkill, skillLevel, skillUnlocked, skillUpgraded);
				}

				skillCounter++;
			}

			// The remaining items are populated with nulls and zeros; they are not deactivated
			// here.
			for (int i = skillCounter; i < cardSkillListItems.Length; i++)
			{
				cardSkillListItems[i].Populate(null, null, 0, false, 0);
			}
		}

		/// <summary>
		/// Forwards to the details panel, which ignores it during the mandatory flow phase.
		/// </summary>
		public void OnSkillButton(SkillDefinitionInfo skill)
		{
			cardDetailsViewParent.DisplaySkillDetails(skill);
		}
	}
}
