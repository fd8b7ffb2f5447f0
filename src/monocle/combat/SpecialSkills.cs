/*
 * Shared base for the two special skill kinds. Each is manual, takes its cooldown from a level
 * curve, and holds two ordered lists of situation rules that are loaded from and saved back to its
 * skill definition. IsThisPreferred and IsThisProhibited walk their list against the owning card's
 * combat state. They ask combatManager about each condition and return true at the first rule that
 * holds. SpecialSkill1 and SpecialSkill2 differ only in the skill type they report.
 */
using UnityEngine;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public abstract class SpecialSkill : Skill
	{
		/// <summary>
		/// Rules read by IsThisPreferred; if any one holds, the skill is preferred. The list is
		/// filled from the definition on load and saved back as null when empty.
		/// </summary>
		public List<SpecialSkillRulesTypes>	specialSkillPreferenceRulesList			= new List<SpecialSkillRulesTypes>();
		/// <summary>
		/// Rules read by IsThisProhibited, with the same any-one-holds logic and the same load and
		/// save handling as the preference list.
		/// </summary>
		public List<SpecialSkillRulesTypes>	specialSkillProhibitionsRulesList		= new List<SpecialSkillRulesTypes>();

		/// <summary>
		/// Each of the 14 values has a case in both rule checks, and each value's name is the text
		/// written after rule: in the combat log lines.
		/// </summary>
		public enum SpecialSkillRulesTypes
		{
			AllAlliesHaveHighHealth,
			AnyAllyHasLowHealth,
			SelfHasHighHealth,
			SelfHasLowHealth,
			AllPartyMembersHaveHighHealth,
			EnemyPartySizeIsSmall,
			EnemyPartySizeIsMinimum,
			EnemyPartySizeIsLarge,
			MyPartySizeIsSmall,
			MyPartySizeIsMinimum,
			MyPartySizeIsLarge,
			TargetHasBuffs,
			TargetHasDebuffs,
			AnyAllyIsTaunting
		};

		public SpecialSkill()
		{
			// Registers the cooldown curve for every special skill, after any entries the base
			// Skill constructor has already added.
			usedCurveTypes.Add(SkillAction.SkillCurveUsedTypes.Cooldown);
		}

		/// <summary>
		/// Both special skill kinds are manual because neither subclass overrides this.
		/// </summary>
		public override bool IsManualType()
		{
			return true;
		}

		/// <summary>
		/// A null, empty or None curve name means no cooldown, so it returns 0 without calling the
		/// card definition service. Otherwise the curve value at levelToCheck is cast to int.
		/// Example: a curve named None gives 0 at any level.
		/// </summary>
		public override int GetCooldownAmount(int levelToCheck)
		{
			if (string.IsNullOrEmpty(cooldownLevelUpCurve) || cooldownLevelUpCurve.Equals("None"))
			{
				return 0;
			}

			return (int)GetCardDefinitionService().GetCurveValueForSkillLevel(cooldownLevelUpCurve, levelToCheck);
		}

		/// <summary>
		/// Each list is copied into a new List, so later edits to the wrapper lists leave the
		/// definition's lists untouched. A null definition list leaves the current wrapper list in
		/// place, which on a new object is the empty list from the field initializer. The base copy
		/// runs after the rule lists.
		/// </summary>
		public override void CopySkillDefinitionInfoToWrapperData()
		{
			if (skillDefinitionInfo.specialSkillPreferenceRulesList != null)
			{
				specialSkillPreferenceRulesList 			= new List<SpecialSkillRulesTypes>(skillDefinitionInfo.specialSkillPreferenceRulesList);
			}

			if (skillDefinitionInfo.specialSkillProhibitionsRulesList != null)
			{
				specialSkillProhibitionsRulesList			= new List<SpecialSkillRulesTypes>(skillDefinitionInfo.specialSkillProhibitionsRulesList);
			}

			base.CopySkillDefinitionInfoToWrapperData();
		}
		
		/// <summary>
		/// Null or empty wrapper lists are saved as null, and non-empty ones as fresh copies.
		/// Example: a null preference list loads as an empty wrapper list and saves back as null.
		/// </summary>
		public override void CopyWrapperDataToSkillDefinitionInfo()
		{
			if (specialSkillPreferenceRulesList != null && specialSkillPreferenceRulesList.Count > 0)
			{
				skillDefinitionInfo.specialSkillPreferenceRulesList		= new List<SpecialSkillRulesTypes>(specialSkillPreferenceRulesList);
			}
			else
			{
				skillDefinitionInfo.specialSkillPreferenceRulesList			= null;
			}
			
			if (specialSkillProhibitionsRulesList != null && specialSkillProhibitionsRulesList.Count > 0)
			{
				skillDefinitionInfo.specialSkillProhibitionsRulesList		= new List<SpecialSkillRulesTypes>(specialSkillProhibitionsRulesList);
			}
			else
			{
				skillDefinitionInfo.specialSkillProhibitionsRulesList		= null;
			}

			base.CopyWrapperDataToSkillDefinitionInfo();
		}

		/// <summary>
		/// Returns true at the first rule in specialSkillPreferenceRulesList whose condition holds
		/// for the GetOwner card, so the list order decides which rule is logged. An empty list
		/// gives false. A log line is added only when UseCombatLogString is true.
		/// </summary>
		public bool		IsThisPreferred(CombatManager combatManager)
		{
			// Looked up once and passed to every condition query below.
			CombatCardState combatCardState = GetOwner();

			foreach (SpecialSkillRulesTypes rule in specialSkillPreferenceRulesList)
			{
				switch (rule)
				{
				// Every checked case has the same shape: one combatManager query for the owner
				// card; if it is true, optionally log the rule with three tab indents and return
				// true.
				case SpecialSkillRulesTypes.AllAlliesHaveHighHealth:
				{
					if (combatManager.CombatCardHasAllHighHealthAllies(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:AllAlliesHaveHighHealth");
						}
						return true;
					}
				}
				break;
				// The break sits after the case block's braces, so a false query leaves the switch
				// and the foreach moves on to the next rule.
				case SpecialSkillRulesTypes.AnyAllyHasLowHealth:
				{
					if (combatManager.CombatCardHasInjuredTeamAlly(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:AnyAllyHasLowHealth");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.SelfHasHighHealth:
				{
					if (combatManager.CombatCardHasHighHealth(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:SelfHasHighHealth");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.SelfHasLowHealth:
				{
					if (combatManager.CombatCardHasLowHealth(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:SelfHasLowHealth");
						}
						return true;
					}
				}
				break;
				// This rule has its own party-wide query, separate from the allies query used by
				// AllAlliesHaveHighHealth.
				case SpecialSkillRulesTypes.AllPartyMembersHaveHighHealth:
				{
					if (combatManager.CombatCardHasAllHighHealthParty(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:AllPartyMembersHaveHighHealth");
						}
						return true;
					}
				}
				break;
				// The three enemy-size rules are tested independently; if several are listed, the
				// first one that holds ends the loop.
				case SpecialSkillRulesTypes.EnemyPartySizeIsSmall:
				{
					if (combatManager.CombatCardEnemyPartySizeIsSmall(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:EnemyPartySizeIsSmall");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.EnemyPartySizeIsMinimum:
				{
					if (combatManager.CombatCardEnemyPartySizeIsMinimum(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:EnemyPartySizeIsMinimum");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.EnemyPartySizeIsLarge:
				{
					if (combatManager.CombatCardEnemyPartySizeIsLarge(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:EnemyPartySizeIsLarge");
						}
						return true;
					}
				}
				break;
				// The own-party size rules mirror the enemy ones, but they call the My-party
				// queries for the same card.
				case SpecialSkillRulesTypes.MyPartySizeIsSmall:
				{
					if (combatManager.CombatCardPartySizeIsSmall(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:MyPartySizeIsSmall");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.MyPartySizeIsMinimum:
				{
					if (combatManager.CombatCardPartySizeIsMinimum(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:MyPartySizeIsMinimum");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.MyPartySizeIsLarge:
				{
					if (combatManager.CombatCardPartySizeIsLarge(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:MyPartySizeIsLarge");
						}
						return true;
					}
				}
				break;
				// Case order inside a switch has no effect on the result; only the order of the
				// rules list matters.
				case SpecialSkillRulesTypes.AnyAllyIsTaunting:
				{
					if (combatManager.CombatCardHasTauntingTeamAlly(combatCardState))
					{
						if (combatManager.UseCombatLogString())
						{
							combatManager.AddToCombatLog("\t\t\t" + skillName + " is preferred due to rule:AnyAllyIsTaunting");
						}
						return true;
					}
				}
				break;
				case SpecialSkillRulesTypes.TargetHasBuffs:
					Debug.LogError("SpecialSkillRulesTypes.TargetHasBuffs not implemented");
				break;
				case SpecialSkillRulesTypes.TargetHasDebuffs:
					Debug.LogError("SpecialSkillRulesTypes.TargetHasDebuffs not implemented");
				break;
				}
			}

			// Reached when the list is empty or no listed condition held.
			return false;
		}

		/// <summary>
		/// Uses the same query for each rule as IsThisPreferred, but reads
		/// specialSkillProhibitionsRulesList and logs the skill as prohibited. The two checks are
		/// independent, so a rule in both lists makes both return true for the same state.
		/// </summary>
		public bool		IsThisProhibited(CombatManager combatManager)
		{
			CombatCardState combatCardState = GetOwner();

			// The first rule that holds returns true, so the list order decides which rule is
			// logged.
			foreach (SpecialSkillRulesTypes rule in specialSkillProhibitionsRulesList)
			{
				switch (rule)
				{
					case SpecialSkillRulesTypes.AllAlliesHaveHighHealth:
					{
						if (combatManager.CombatCardHasAllHighHealthAllies(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:AllAlliesHaveHighHealth");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.AnyAllyHasLowHealth:
					{
						if (combatManager.CombatCardHasInjuredTeamAlly(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:AnyAllyHasLowHealth");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.SelfHasHighHealth:
					{
						if (combatManager.CombatCardHasHighHealth(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:SelfHasHighHealth");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.SelfHasLowHealth:
					{
						if (combatManager.CombatCardHasLowHealth(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:SelfHasLowHealth");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.AllPartyMembersHaveHighHealth:
					{
						if (combatManager.CombatCardHasAllHighHealthParty(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:AllPartyMembersHaveHighHealth");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.EnemyPartySizeIsSmall:
					{
						if (combatManager.CombatCardEnemyPartySizeIsSmall(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:EnemyPartySizeIsSmall");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.EnemyPartySizeIsMinimum:
					{
						if (combatManager.CombatCardEnemyPartySizeIsMinimum(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:EnemyPartySizeIsMinimum");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.EnemyPartySizeIsLarge:
					{
						if (combatManager.CombatCardEnemyPartySizeIsLarge(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:EnemyPartySizeIsLarge");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.MyPartySizeIsSmall:
					{
						if (combatManager.CombatCardPartySizeIsSmall(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:MyPartySizeIsSmall");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.MyPartySizeIsMinimum:
					{
						if (combatManager.CombatCardPartySizeIsMinimum(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:MyPartySizeIsMinimum");
							}
							return true;
						}
					}
					break;
					case SpecialSkillRulesTypes.MyPartySizeIsLarge:
					{
						if (combatManager.CombatCardPartySizeIsLarge(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:MyPartySizeIsLarge");
							}
							return true;
						}
					}
					break;

					case SpecialSkillRulesTypes.AnyAllyIsTaunting:
					{
						if (combatManager.CombatCardHasTauntingTeamAlly(combatCardState))
						{
							if (combatManager.UseCombatLogString())
							{
								combatManager.AddToCombatLog("\t\t\t" + skillName + " is prohibited due to rule:AnyAllyIsTaunting");
							}
							return true;
						}
					}
					break;

					case SpecialSkillRulesTypes.TargetHasBuffs:
						Debug.LogError("SpecialSkillRulesTypes.TargetHasBuffs not implemented");
					break;
					case SpecialSkillRulesTypes.TargetHasDebuffs:
						Debug.LogError("SpecialSkillRulesTypes.TargetHasDebuffs not implemented");
					break;
				}
			}

			// No prohibition held, including when the list is empty.
			return false;
		}
	}

	/// <summary>
	/// Rules, cooldown and the manual flag all come from SpecialSkill; only the reported skill type
	/// is set here.
	/// </summary>
	public class SpecialSkill1 : SpecialSkill
	{
		public SpecialSkill1()
		{
		}

		public override SkillTypes	GetSkillType()
		{
			return SkillTypes.Special1;
		}
	}

	/// <summary>
	/// Behaves like SpecialSkill1 except that it reports SkillTypes.Special2.
	/// </summary>
	public class SpecialSkill2 : SpecialSkill
	{
		public SpecialSkill2()
		{
		}

		public override SkillTypes	GetSkillType()
		{
			return SkillTypes.Special2;
		}
	}
}
