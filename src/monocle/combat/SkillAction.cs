/*
 * Defines the shared base for a combat skill action: data-driven settings (targeting mode,
 * animation, accumulator rules, level-up curve names, tag filters) that round-trip through a
 * SkillActionDefinitionInfo, plus the proc, resist and targeting steps run during combat. A turn
 * is expected to call RollAgainstProcPct first, which sets didProc and stores the roll in
 * randNumRolled. GenerateTargetLists then fills validTargetsList only when didProc is true, and
 * TriggerAction reads both and hands each chosen target to the subclass's AddSkillActionToPool.
 * IsSkillActionResisted reuses the stored roll, so it belongs after the proc roll. Results live in
 * a fixed pool of SkillActionResult objects reused across triggers, and curve values come from the
 * owning skill's card definition service at a given level.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.monocle.characterEditor;

namespace jalvabex.prirovex.monocle.combat
{
	/// <summary>
	/// Subclasses supply the action name, the description text and how a hit on one target is
	/// recorded; the base handles the proc roll, resistance and target selection.
	/// </summary>
	public abstract class SkillAction : MonoBehaviour
	{
		/// <summary>
		/// Stat groups a buff can change; each entry from CritProtection to Accuracy covers both
		/// the Norm and Spec variants in Stats, as DoesBuffStatAffectStat maps them.
		/// </summary>
		public enum BuffStats
		{
			None,
			
			Power,
			Wits,
			Agility,
			Speed,
			CriticalMultiplier,
			Persistence,
			Resistance,
			
			CritProtection,
			Evasion,
			Attack,
			Defense,
			CritRate,
			Pierce,
			Accuracy,
			
			MaxHealth,
			
			Total
		}
		
		/// <summary>
		/// Single stats match by the same name, and grouped ones match either variant, e.g. Attack
		/// affects NormAttack and SpecAttack. None, Total and any unlisted value fall through to
		/// false.
		/// </summary>
		public static bool DoesBuffStatAffectStat(BuffStats buffStat, Stats stat)
		{
			switch (buffStat)
			{
			case BuffStats.Power:			return stat == Stats.Power;
			case BuffStats.Wits:			return stat == Stats.Wits;
			case BuffStats.Agility:			return stat == Stats.Agility;
			case BuffStats.Speed:			return stat == Stats.Speed;
			case BuffStats.CriticalMultiplier:	return stat == Stats.CriticalMultiplier;
			case BuffStats.Persistence:		return stat == Stats.Persistence;
			case BuffStats.Resistance:		return stat == Stats.Resistance;
					
			case BuffStats.CritProtection:	return stat == Stats.NormCritProtection || stat == Stats.SpecCritProtection;
			case BuffStats.Evasion:			return stat == Stats.NormEvasion || stat == Stats.SpecEvasion;
			case BuffStats.Attack:			return stat == Stats.NormAttack || stat == Stats.SpecAttack;
			case BuffStats.Defense:			return stat == Stats.NormDefense || stat == Stats.SpecDefense;
			case BuffStats.CritRate:		return stat == Stats.NormCritRate || stat == Stats.SpecCritRate;
			case BuffStats.Pierce:			return stat == Stats.NormPierce || stat == Stats.SpecPierce;
			case BuffStats.Accuracy:		return stat == Stats.NormAccuracy || stat == Stats.SpecAccuracy;
					
			case BuffStats.MaxHealth:		return stat == Stats.MaxHealth;
			}
			
			return false;
		}
		
		/// <summary>
		/// The Norm/Spec pairs here are what the grouped BuffStats entries expand to.
		/// </summary>
		public enum Stats
		{
			None,
			
			Power,
			Wits,
			Agility,
			Speed,
			CriticalMultiplier,
			Persistence,
			Resistance,
			
			NormCritProtection,
			SpecCritProtection,
			NormEvasion,
			SpecEvasion,
			NormAttack,
			SpecAttack,
			NormDefense,
			SpecDefense,
			NormCritRate,
			SpecCritRate,
			NormPierce,
			SpecPierce,
			NormAccuracy,
			SpecAccuracy,
			
			MaxHealth,
			
			Total
		}
		
		public SkillActionDefinitionInfo GetSkillActionDefinitionInfo()
		{
			return this.skillActionDefinitionInfo;
		}
		
		/// <summary>
		/// Starts as an empty instance so CopyWrapperDataToSkillActionDefinitionInfo has an object
		/// to write into; PopulateFromSkillActionDefinitionInfo replaces it with the caller's
		/// object, which is then shared with the caller.
		/// </summary>
		protected SkillActionDefinitionInfo skillActionDefinitionInfo = new SkillActionDefinitionInfo();
		
		/// <summary>
		/// Set only by PopulateFromSkillActionDefinitionInfo; the proc, target, resist and logging
		/// code dereferences them, so that call must come first.
		/// </summary>
		protected CombatManager			combatManager;
		protected Skill					owningSkill;
		protected string					skillID;
		public AnimationTypes			skillActionAnimation;
		public  enum AnimationTypes
		{
			UseSkillType,
			NoAnimation,
			Basic,
			Leader,
			Environment,
			Special1,
			Special2,
			Unique1,
			Unique2,
			Flourish,
		}
		
		public bool chainFromPrevSkillAction;
		public bool trackSuccessesForAccumulator;
		
		public Targets targets;
		public enum Targets 
		{
			Self,
			Party,
			OtherAllies,
			OneRandomAlly,
			OneRandomDeadAlly,
			TargetEnemy,
			OneRandomEnemy,
			OneRandomDeadEnemy,
			AllEnemies
		}
		
		public AccumulatorTypes		accumulatorType;
		/// <summary>
		/// Chooses the count that GetAccumulatorAddPct and GetAccumulatorAddAmount multiply by a
		/// curve value: successes tracked by the owning skill, or allies or enemies matching
		/// accumulatorTags or accumulatorFlags. Unused makes both return 0.
		/// </summary>
		public enum AccumulatorTypes
		{
			Unused,
			TrackedSuccessesFromPrevSkillActions,
			NumAllies,
			NumEnemies,
		};
		
		public enum SkillCurveUsedTypes
		{
			Cooldown,
			HealPct,
			ProcPct,
			Duration,
			DerivedStat,
			AddAmount,
			RemoveAmount,
			Accumulator,
			ModifyCooldown,
		}
		
		/// <summary>
		/// Each curve field holds a curve name looked up per level; the attribute pairs it with a
		/// key and the curve type it serves, and several fields share a key, e.g. addAmount under
		/// AddAmount, RemoveAmount and ModifyCooldown. An empty value or "None" makes the curve
		/// getters below return 0.
		/// </summary>
		[CE_CharacterSkillCurve("healPct", SkillCurveUsedTypes.HealPct)]
		public string 				healPctLevelUpCurve;
		[CE_CharacterSkillCurve("procPct", SkillCurveUsedTypes.ProcPct)]
		public string 				procPctLevelUpCurve;
		
		[CE_CharacterSkillCurve("duration", SkillCurveUsedTypes.Duration)]
		public string 				durationLevelUpCurve;
		[CE_CharacterSkillCurve("derivedStatPct", SkillCurveUsedTypes.DerivedStat)]
		public string 				derivedStatPctLevelUpCurve;
		[CE_CharacterSkillCurve("addAmount", SkillCurveUsedTypes.AddAmount)]
		public string 				addAmountLevelUpCurve;
		[CE_CharacterSkillCurve("addPct", SkillCurveUsedTypes.AddAmount)]
		public string 				addPctLevelUpCurve;
		[CE_CharacterSkillCurve("addAmount", SkillCurveUsedTypes.RemoveAmount)]
		public string 				removeAmountLevelUpCurve;
		[CE_CharacterSkillCurve("addPct", SkillCurveUsedTypes.RemoveAmount)]
		public string 				removePctLevelUpCurve;
		[CE_CharacterSkillCurve("accumulatorAddAmount", SkillCurveUsedTypes.Accumulator)]
		public string 				accumulatorAddAmountLevelUpCurve;
		[CE_CharacterSkillCurve("accumulatorAddPct", SkillCurveUsedTypes.Accumulator)]
		public string 				accumulatorAddPctLevelUpCurve;
		[CE_CharacterSkillCurve("addAmount", SkillCurveUsedTypes.ModifyCooldown)]
		public string 				modifyCooldownLevelUpCurve;
		
		/// <summary>
		/// Level used by the proc roll, the resistance check and the current description; the
		/// upgrade description reads one level higher.
		/// </summary>
		protected int 						currentSkillLevel = 0;
		
		[CE_CharacterTags] public List<string>				targetRequiredTags = new List<string>();
		[CE_CharacterTags] public List<string>				accumulatorTags = new List<string>();
		
		public List<SkillActionResult.SkillActionResultFlag> accumulatorFlags = new List<SkillActionResult.SkillActionResultFlag>();
		
		/// <summary>
		/// The initial capacity of 5 only presizes the list; it does not limit how many entries it
		/// holds.
		/// </summary>
		public List<SkillCurveUsedTypes> 		usedCurveTypes = new List<SkillCurveUsedTypes>(5);
		
		/// <summary>
		/// Last draw from RollAgainstProcPct, already made non-negative but not yet reduced mod
		/// 100; IsSkillActionResisted reduces it again.
		/// </summary>
		protected double			randNumRolled = 0;
		
		/// <summary>
		/// The constructor fills any null slot, and TriggerAction resets every slot on each call,
		/// so results from one trigger must be read before the next.
		/// </summary>
		protected SkillActionResult[] skillActionResultsPool = new SkillActionResult[6]; // Super haphazard way of setting up a pool of effects
		
		/// <summary>
		/// Replaced with a new list by GenerateTargetLists rather than edited in place, so a list
		/// returned by GetValidTargets keeps its contents after the next call.
		/// </summary>
		protected List<CombatCardState> validTargetsList = new List<CombatCardState>();
		protected StringBuilder	combatLogString = new StringBuilder(100);
		
		/// <summary>
		/// Written only by RollAgainstProcPct; GenerateTargetLists and TriggerAction branch on it.
		/// </summary>
		protected bool didProc = false;
		
		protected SkillAction()
		{
			for (int a = 0; a < this.skillActionResultsPool.Length; a++)
			{
				if (this.skillActionResultsPool[a] == null)
				{
					this.skillActionResultsPool[a] = new SkillActionResult();
				}
			}
		}
		
		/// <summary>
		/// Subclasses return true to let target resistance, reduced by the user's persistence,
		/// count toward resisting in IsSkillActionResisted; with the base false only the stored
		/// roll is compared.
		/// </summary>
		public virtual bool ResistanceCanBlockProc()
		{
			return false;
		}
		
		public Skill GetOwningSkill()
		{
			return this.owningSkill;
		}
		
		public bool DidProc()
		{
			return this.didProc;
		}
		
		public virtual bool WillSkillActionHaveAnyEffect(CombatCardState skillUser)
		{
			return true;
		}
		
		public abstract string GetSkillActionName();
		
		/// <summary>
		/// The base rule requires a living user; subclasses can override it for actions that apply
		/// in other cases.
		/// </summary>
		public virtual bool DoesAliveStateMatch(CombatCardState skillUser)
		{
			return skillUser.IsAlive();
		}

		/// <summary>
		/// Picks a localized targets description, using the tag-aware key only when required tags
		/// exist.
		/// </summary>
		public string GetSkillTargetsString()
		{
			if (this.targetRequiredTags != null && this.targetRequiredTags.Count > 0)
			{
				string requiredTagsString = string.Empty;
				foreach (string tag in this.targetRequiredTags)
				{
					if (!string.IsNullOrEmpty(requiredTagsString))
					{
						requiredTagsString += " ";
					}
					// Tags are joined with single spaces, e.g. tags A and B give the localized
					// text of kLang_Tag.A, a space, then that of kLang_Tag.B.
					requiredTagsString += jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Tag." + tag);
				}
				
				// The joined tag text is passed as the argument of a key chosen by the targets
				// name, e.g. kLang_SkillsDesc_TagTargets.AllEnemies.
				return jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_TagTargets." + this.targets.ToString(), requiredTagsString);
			}
			
			return jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_Targets." + this.targets.ToString());
		}
		
		public string GetSkillActionsStringAtLevel(int skillLevel)
		{
			return this.BuildSkillActionString(skillLevel);
		}
		
		/// <summary>
		/// The level argument is unused in the base. A set accumulatorType with neither tags nor
		/// flags yields one warning line; anything else yields an empty string.
		/// </summary>
		public virtual string GetSkillActionWarningsAtLevel(int skillLevel)
		{
			string skillActionWarnings = string.Empty;
			
			if (this.accumulatorType != AccumulatorTypes.Unused &&
				this.accumulatorTags.Count == 0 &&
				this.accumulatorFlags.Count == 0)
			{
				skillActionWarnings += " (****** Warning! AccumulatorType set, but no accumulatorTags or accumulatorFlags set ******)\n";
			}
			
			return skillActionWarnings;
		}
		
		public string GetSkillActionsString()
		{
			return this.BuildSkillActionString(this.currentSkillLevel);
		}
		
		public string GetSkillActionsUpgradeString()
		{
			// Describes the action one level above the current one, e.g. level 3 shows level 4
			// values.
			int nextSkillLevel = this.currentSkillLevel + 1;
			
			return this.BuildSkillActionString(nextSkillLevel);
		}

		protected abstract string BuildSkillActionString(int levelToCheck);

		public void SetSkillLevel(int skillLevel)
		{
			this.currentSkillLevel = skillLevel;
		}
		
		/// <summary>
		/// Enums are stored as their names and empty tag or flag lists become null. Tag lists are
		/// passed by reference, while flags get a new list of their names.
		/// </summary>
		public virtual void CopyWrapperDataToSkillActionDefinitionInfo()
		{
			this.skillActionDefinitionInfo.skillActionAnimation = this.skillActionAnimation.ToString();
			this.skillActionDefinitionInfo.chainFromPrevSkillAction = this.chainFromPrevSkillAction;
			this.skillActionDefinitionInfo.trackSuccessesForAccumulator = this.trackSuccessesForAccumulator;
			this.skillActionDefinitionInfo.targets = this.targets.ToString();
			this.skillActionDefinitionInfo.accumulatorType = this.accumulatorType.ToString();
			
			if (this.accumulatorTags.Count > 0)
			{
				// Shares the same list object, so later changes through either side show in both.
				this.skillActionDefinitionInfo.accumulatorTags = this.accumulatorTags;
			}
			else
			{
				this.skillActionDefinitionInfo.accumulatorTags = null;
			}
			
			if (this.accumulatorFlags.Count > 0)
			{
				this.skillActionDefinitionInfo.accumulatorFlags = new List<string>();
				
				foreach (SkillActionResult.SkillActionResultFlag flag in this.accumulatorFlags)
				{
					this.skillActionDefinitionInfo.accumulatorFlags.Add(flag.ToString());
				}
			}
			else
			{
				this.skillActionDefinitionInfo.accumulatorFlags = null;
			}
			
			if (this.targetRequiredTags.Count > 0)
			{
				this.skillActionDefinitionInfo.targetRequiredTags = this.targetRequiredTags;
			}
			else
			{
				this.skillActionDefinitionInfo.targetRequiredTags = null;
			}
			
			this.skillActionDefinitionInfo.healPctLevelUpCurve = this.healPctLevelUpCurve;
			this.skillActionDefinitionInfo.procPctLevelUpCurve = this.procPctLevelUpCurve;
			this.skillActionDefinitionInfo.durationLevelUpCurve = this.durationLevelUpCurve;
			this.skillActionDefinitionInfo.derivedStatPctLevelUpCurve = this.derivedStatPctLevelUpCurve;
			this.skillActionDefinitionInfo.addAmountLevelUpCurve = this.addAmountLevelUpCurve;
			this.skillActionDefinitionInfo.addPctLevelUpCurve = this.addPctLevelUpCurve;
			this.skillActionDefinitionInfo.removeAmountLevelUpCurve = this.removeAmountLevelUpCurve;
			this.skillActionDefinitionInfo.removePctLevelUpCurve = this.removePctLevelUpCurve;
			this.skillActionDefinitionInfo.accumulatorAddAmountLevelUpCurve = this.accumulatorAddAmountLevelUpCurve;
			this.skillActionDefinitionInfo.accumulatorAddPctLevelUpCurve = this.accumulatorAddPctLevelUpCurve;
			this.skillActionDefinitionInfo.modifyCooldownLevelUpCurve = this.modifyCooldownLevelUpCurve;
		}
		
		/// <summary>
		/// Reverse of CopyWrapperDataToSkillActionDefinitionInfo, and it also wires the combat
		/// manager and owning skill. Empty strings and null lists leave the current field values in
		/// place, while an unknown enum name makes Enum.Parse throw.
		/// </summary>
		public virtual void PopulateFromSkillActionDefinitionInfo(CombatManager myCombatManager, Skill myOwningSkill, SkillActionDefinitionInfo sadi)
		{
			this.skillActionDefinitionInfo = sadi;
			
			this.combatManager = myCombatManager;
			this.owningSkill = myOwningSkill;
			
			if (!string.IsNullOrEmpty(this.skillActionDefinitionInfo.skillActionAnimation))
			{
				this.skillActionAnimation = (AnimationTypes)System.Enum.Parse(typeof(AnimationTypes), this.skillActionDefinitionInfo.skillActionAnimation);
			}
			
			this.chainFromPrevSkillAction = this.skillActionDefinitionInfo.chainFromPrevSkillAction;
			this.trackSuccessesForAccumulator = this.skillActionDefinitionInfo.trackSuccessesForAccumulator;
			
			if (!string.IsNullOrEmpty(this.skillActionDefinitionInfo.targets))
			{
				this.targets = (Targets)System.Enum.Parse(typeof(Targets), this.skillActionDefinitionInfo.targets);
			}
			
			if (!string.IsNullOrEmpty(this.skillActionDefinitionInfo.accumulatorType))
			{
				this.accumulatorType = (AccumulatorTypes)System.Enum.Parse(typeof(AccumulatorTypes), this.skillActionDefinitionInfo.accumulatorType);
			}
			
			if (this.skillActionDefinitionInfo.accumulatorTags != null)
			{
				this.accumulatorTags = this.skillActionDefinitionInfo.accumulatorTags;
			}
			
			if (this.skillActionDefinitionInfo.accumulatorFlags != null)
			{
				this.accumulatorFlags = new List<SkillActionResult.SkillActionResultFlag>();
					
				foreach (string flagString in this.skillActionDefinitionInfo.accumulatorFlags)
				{
					this.accumulatorFlags.Add((SkillActionResult.SkillActionResultFlag)System.Enum.Parse(typeof(SkillActionResult.SkillActionResultFlag), flagString));
				}
			}
			
			if (this.skillActionDefinitionInfo.targetRequiredTags != null)
			{
				this.targetRequiredTags = this.skillActionDefinitionInfo.targetRequiredTags;
			}
			
			// Curve names are copied as they are, null included, unlike the enum and list fields
			// above which keep their old values on empty input.
			this.healPctLevelUpCurve = this.skillActionDefinitionInfo.healPctLevelUpCurve;
			this.procPctLevelUpCurve = this.skillActionDefinitionInfo.procPctLevelUpCurve;
			this.durationLevelUpCurve = this.skillActionDefinitionInfo.durationLevelUpCurve;
			this.derivedStatPctLevelUpCurve = this.skillActionDefinitionInfo.derivedStatPctLevelUpCurve;
			this.addAmountLevelUpCurve = this.skillActionDefinitionInfo.addAmountLevelUpCurve;
			this.addPctLevelUpCurve = this.skillActionDefinitionInfo.addPctLevelUpCurve;
			this.removeAmountLevelUpCurve = this.skillActionDefinitionInfo.removeAmountLevelUpCurve;
			this.removePctLevelUpCurve = this.skillActionDefinitionInfo.removePctLevelUpCurve;
			this.accumulatorAddAmountLevelUpCurve = this.skillActionDefinitionInfo.accumulatorAddAmountLevelUpCurve;
			this.accumulatorAddPctLevelUpCurve = this.skillActionDefinitionInfo.accumulatorAddPctLevelUpCurve;
			this.modifyCooldownLevelUpCurve = this.skillActionDefinitionInfo.modifyCooldownLevelUpCurve;
		}
		
		protected virtual int CalculateDamageForTarget(CombatCardState skillUser, CombatCardState target)
		{
			return 0;
		}

		protected virtual int CalculateHealAmount(CombatCardState skillUser, CombatCardState target, double referenceAmount)
		{
			return 0;
		}
		
		/// <summary>
		/// Returns 0 for an empty or "None" curve, otherwise the curve's value at skillLevel
		/// narrowed to float; owningSkill must be set.
		/// </summary>
		protected float GetAccumulatorAddAmountAtSkillLevel(int skillLevel)
		{
			if (string.IsNullOrEmpty(this.accumulatorAddAmountLevelUpCurve) || this.accumulatorAddAmountLevelUpCurve.Equals("None"))
			{
				return 0;
			}
			
			return (float)this.owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(this.accumulatorAddAmountLevelUpCurve, skillLevel);
		}
		
		protected float GetAccumulatorAddPctAtSkillLevel(int skillLevel)
		{
			if (string.IsNullOrEmpty(this.accumulatorAddPctLevelUpCurve) || this.accumulatorAddPctLevelUpCurve.Equals("None"))
			{
				return 0;
			}
			
			return (float)this.owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(this.accumulatorAddPctLevelUpCurve, skillLevel);
		}
		
		/// <summary>
		/// procPct is on a 0 to 100 scale: RollAgainstProcPct compares it with a roll from 0 to 99
		/// and treats 100 or more as certain.
		/// </summary>
		public double GetProcPctAtSkillLevel(int skillLevel)
		{
			if (string.IsNullOrEmpty(this.procPctLevelUpCurve) || this.procPctLevelUpCurve.Equals("None"))
			{
				return 0.0;
			}
			
			return this.owningSkill.GetCardDefinitionService().GetCurveValueForSkillLevel(this.procPctLevelUpCurve, skillLevel);
		}
		
		/// <summary>
		/// Passes when the target has any one of the required tags, not all of them; e.g. required
		/// {A, B} and target tags {B} passes. An empty list passes every target, and a failure is
		/// logged when combat logging is on.
		/// </summary>
		public bool DoesTargetHaveValidTags(CombatCardState target)
		{
			if (this.targetRequiredTags.Count > 0)
			{
				for (var i = 0; i < this.targetRequiredTags.Count; i++)
				{
					if (target.cardDefinitionInfo.tags.Contains(this.targetRequiredTags[i]))
					{
						return true;
					}
				}
			}
			else
			{
				return true;
			}
			
			if (this.combatManager.UseCombatLogString())
			{
				this.combatManager.AddToCombatLog("\t" + target.GetNameForLog() + " is skipped because it does not have the right tags");
			}
			return false;
		}
		
		/// <summary>
		/// Returns false without looking at the roll for the user itself or any card with the same
		/// cardOwner; otherwise logs and returns the outcome.
		/// </summary>
		public bool IsSkillActionResisted(CombatCardState skillUser, CombatCardState target)
		{
			if (skillUser == target)
			{
				// You can't negate the effects of your own buff!
				return false;
			}
			else if (skillUser.cardOwner == target.cardOwner)
			{
				// You can't resist the effects of your teams buff!
				return false;
			}
			
			// Example: resistance 30 against persistence 45 gives max(0, -15) = 0, so only the
			// roll counts.
			double resistanceWithOGE = 0;
			if (this.ResistanceCanBlockProc())
			{
				resistanceWithOGE = UnityEngine.Mathf.Max(0, target.GetResistanceValueWithEquipmentAndOngoingEffects() - skillUser.GetPeristenceValueWithEquipmentAndOngoingEffects());
			}
			
			// Adds the target's resistance (less the user's persistence, floored at 0) to the
			// stored proc roll (0-99) without wrapping, capped at 99. Example: roll 40 with resistance
			// 70 gives 99.
			// With ResistanceCanBlockProc false the stored roll alone is compared. This reads
			// randNumRolled from the last RollAgainstProcPct call, and that field is not set when
			// procPct is 100 or more.
			double percentChanceToProc = System.Math.Min(99, (this.randNumRolled % 100) + resistanceWithOGE); // 100 will prevent fall through
				
			// A shifted value above the proc percent counts as resisted, so the same comparison
			// used for the proc roll is repeated with the shifted value.
			if (percentChanceToProc > this.GetProcPctAtSkillLevel(this.currentSkillLevel))
			{
				if (this.combatManager.UseCombatLogString())
				{
					this.combatManager.AddToCombatLog("\t\t" + target.GetNameForLog() + " Resisted!");
				}
				
				return true;
			}
			
			if (this.combatManager.UseCombatLogString())
			{
				this.combatManager.AddToCombatLog("\t\t" + target.GetNameForLog() + " failed to Resist");
			}
			return false;
		}
		
		/// <summary>
		/// Returns the list from the most recent GenerateTargetLists that ran with a proc, or the
		/// initial empty list.
		/// </summary>
		public List<CombatCardState> GetValidTargets()
		{
			if (this.validTargetsList == null)
			{
				Debug.LogWarning("This skill action has not been triggered at all, yet!");
			}
			
			return this.validTargetsList;
		}
		
		/// <summary>
		/// Builds validTargetsList from the combat manager's candidates for the targets mode and
		/// narrows it to the cards this action acts on. It returns at once when the last roll
		/// failed, which leaves the previous list in place.
		/// </summary>
		public void GenerateTargetLists(CombatCardState skillUser, CombatCardState selectedTarget)
		{
			if (!this.didProc)
			{
				return;
			}
			
			// Apply skill effects based on target
			this.validTargetsList = new List<CombatCardState>(this.combatManager.GetValidTargetsList(skillUser, this.targets, this));
			
			// Now cut down the list if needed
			switch (this.targets)
			{
			// Self ignores the candidate list and uses only the user.
			case Targets.Self:
				this.validTargetsList = new List<CombatCardState>() { skillUser };
				break;
				
			// Party and OtherAllies keep every candidate the combat manager returned.
			case Targets.Party:
				break;
				
			case Targets.OtherAllies:
				break;
				
			case Targets.OneRandomAlly:
			case Targets.OneRandomDeadAlly:
			{
				if (this.validTargetsList.Count > 0)
				{
					// Example: a draw of 17 with 3 candidates gives index 17 % 3 = 2. Abs keeps
					// the index non-negative for negative draws.
					int randomUnsignedRN = UnityEngine.Mathf.Abs(this.combatManager.GetNextRandomNumber());
					int randIndex = randomUnsignedRN % this.validTargetsList.Count;
					CombatCardState selectedCard = this.validTargetsList[randIndex];
					
					this.validTargetsList = new List<CombatCardState>() { selectedCard };
				}
				break;
			}
				
			case Targets.TargetEnemy:
			{
				if (this.validTargetsList.Count > 0)
				{
					// An explicit target is used even if it is absent from the candidate list;
					// null falls back to a random candidate. Either way the choice is stored on
					// the owning skill as its input target.
					CombatCardState selectedCard = selectedTarget;
					if (selectedCard == null)
					{
						int randomUnsignedRN = UnityEngine.Mathf.Abs(this.combatManager.GetNextRandomNumber());
						int randIndex = randomUnsignedRN % this.validTargetsList.Count;
						selectedCard = this.validTargetsList[randIndex];
					}
					
					this.validTargetsList = new List<CombatCardState>() { selectedCard };
					this.owningSkill.SetInputTarget(selectedCard);
				}
				break;
			}
				
			case Targets.OneRandomEnemy:
			case Targets.OneRandomDeadEnemy:
			{
				if (this.validTargetsList.Count > 0)
				{
					int randomUnsignedRN = UnityEngine.Mathf.Abs(this.combatManager.GetNextRandomNumber());
					int randIndex = randomUnsignedRN % this.validTargetsList.Count;
					CombatCardState selectedCard = this.validTargetsList[randIndex];
						
					this.validTargetsList = new List<CombatCardState>() { selectedCard };
					this.owningSkill.SetInputTarget(selectedCard);
				}
				break;
			}
					
			// AllEnemies replaces the candidate list with a second call that passes true, then
			// drops null entries.
			case Targets.AllEnemies:
			// Since we can't guarantee enemies are 0-indexed, get an extra list of valid
			// teams to loop over
			this.validTargetsList = this.combatManager.GetValidTargetsList(skillUser, this.targets, this, true);
			// and remove nulls
			if (this.validTargetsList.Count > 0)
			{
				List<CombatCardState> cardList = new List<CombatCardState>();

				foreach(CombatCardState card in this.validTargetsList)
				{
					if(card != null){
						cardList.Add(card);
					}
				}

				this.validTargetsList = cardList;
			}
			break;
			}
		}
		
		/// <summary>
		/// Every slot is reset first. A failed proc then fills one slot as a non-proc result for
		/// the user and returns, while a proc passes each target from validTargetsList to
		/// AddSkillActionToPool. Call after RollAgainstProcPct and GenerateTargetLists, since
		/// didProc and the list come from them.
		/// </summary>
		public void TriggerAction(CombatCardState skillUser)
		{
			for (int a = 0; a < this.skillActionResultsPool.Length; a++)
			{
				this.skillActionResultsPool[a].Reset();
			}
			
			if (!this.didProc)
			{
				// Since we know we're going to use this, we will set it up now
				for (int a = 0; a < this.skillActionResultsPool.Length; a++)
				{
					// Takes the first slot whose isUsed is false, records the user as actor with
					// didProc false, and stops.
					if (!this.skillActionResultsPool[a].isUsed)
					{
						this.skillActionResultsPool[a].Reset();
						this.skillActionResultsPool[a].isUsed = true;
						this.skillActionResultsPool[a].didProc = false;
						this.skillActionResultsPool[a].actor = skillUser;
						return;
					}
				}
			}
				
			if (this.combatManager.UseCombatLogString())
			{
				this.combatManager.AddToCombatLog("\t\t" + this.GetSkillActionName() + " has triggered successfully");
			}
			
			switch (this.targets)
			{
			case Targets.Self:
			case Targets.TargetEnemy:
			{
				if (this.validTargetsList.Count > 0)
				{
					// Self and TargetEnemy act on the first entry only; GenerateTargetLists
					// already narrowed both to one card.
					if (this.validTargetsList[0] != null)
					{
						this.AddSkillActionToPool(skillUser, this.validTargetsList[0]);
					}
				}
				else
				{
					if (this.combatManager.UseCombatLogString())
					{
						this.combatManager.AddToCombatLog("\t\t" + this.GetSkillActionName() + " failed to find valid target");
					}
				}
				break;
			}
				
			case Targets.OneRandomAlly:
			case Targets.OneRandomDeadAlly:
			case Targets.OneRandomEnemy:
			case Targets.OneRandomDeadEnemy:
			{
				if (this.validTargetsList.Count > 0)
				{
					// When GenerateTargetLists has narrowed the list to one card the index is 0
					// for any draw, yet a random number is still taken from the combat manager.
					int randomUnsignedRN = UnityEngine.Mathf.Abs(this.combatManager.GetNextRandomNumber());
					int randIndex = randomUnsignedRN % this.validTargetsList.Count;
					CombatCardState selectedCard = this.validTargetsList[randIndex];
					
					if (selectedCard != null)
					{
						AddSkillActionToPool(skillUser, selectedCard);
					}
				}
				else
				{
					if (this.combatManager.UseCombatLogString())
					{
						this.combatManager.AddToCombatLog("\t\t" + this.GetSkillActionName() + " failed to find valid target");
					}
				}
				break;
			}
					
			case Targets.Party:
			case Targets.OtherAllies:
			case Targets.AllEnemies:
			{
				if (this.validTargetsList.Count > 0)
				{
					// Each non-null target gets its own AddSkillActionToPool call.
					foreach (CombatCardState validTarget in this.validTargetsList)
					{
						if (validTarget != null)
						{
							this.AddSkillActionToPool(skillUser, validTarget);
						}
					}
				}
				else
				{
					if (this.combatManager.UseCombatLogString())
					{
						this.combatManager.AddToCombatLog("\t\t" + this.GetSkillActionName() + " failed to find valid target");
					}
				}
				break;
			}
			}
		}
		
		protected abstract void AddSkillActionToPool(CombatCardState skillUser, CombatCardState target);
		
		public SkillActionResult[] GetSkillActionResultsPool()
		{
			return this.skillActionResultsPool;
		}
		
		/// <summary>
		/// Multiplies the chosen count by the accumulatorAddPct curve at levelToCheck; e.g. 3
		/// matching allies and a curve value of 5 give 15. NumAllies and NumEnemies count 0 when no
		/// combat manager is set.
		/// </summary>
		public float GetAccumulatorAddPct(int levelToCheck)
		{
			if (this.accumulatorType != AccumulatorTypes.Unused)
			{
				int accValue = 0;
				
				switch (this.accumulatorType)
				{
				case AccumulatorTypes.TrackedSuccessesFromPrevSkillActions:
				{
					accValue = this.owningSkill.GetAccumulatorValue();
					break;
				}
				case AccumulatorTypes.NumAllies:
				{
					if (this.combatManager != null)
					{
						accValue = this.combatManager.CountAlliesWithTagsOrFlags(this.GetOwningSkill().GetOwner(), this.accumulatorTags, this.accumulatorFlags);
					}
					break;
				}
				case AccumulatorTypes.NumEnemies:
				{
					if (this.combatManager != null)
					{
						accValue = this.combatManager.CountOtherTeamWithTagsOrFlags(this.GetOwningSkill().GetOwner(), this.accumulatorTags, this.accumulatorFlags);
					}
					break;
				}
				}
				
				return (accValue * this.GetAccumulatorAddPctAtSkillLevel(levelToCheck));
			}
			
			return 0;
		}
		
		/// <summary>
		/// Uses the same count as GetAccumulatorAddPct times the amount curve, truncated toward
		/// zero: 3 successes at 2.5 give 7. The NumAllies and NumEnemies cases here use
		/// combatManager directly, so it must be set before calling them.
		/// </summary>
		public int GetAccumulatorAddAmount(int levelToCheck)
		{
			if (this.accumulatorType != AccumulatorTypes.Unused)
			{
				int accValue = 0;
				
				switch (this.accumulatorType)
				{
				case AccumulatorTypes.TrackedSuccessesFromPrevSkillActions:
				{
					accValue = this.owningSkill.GetAccumulatorValue();
					break;
				}
				case AccumulatorTypes.NumAllies:
				{
					accValue = this.combatManager.CountAlliesWithTagsOrFlags(this.GetOwningSkill().GetOwner(), this.accumulatorTags, this.accumulatorFlags);
					break;
				}
				case AccumulatorTypes.NumEnemies:
				{
					accValue = this.combatManager.CountOtherTeamWithTagsOrFlags(this.GetOwningSkill().GetOwner(), this.accumulatorTags, this.accumulatorFlags);
					break;
				}
				}
				
				return (int)(accValue * this.GetAccumulatorAddAmountAtSkillLevel(levelToCheck));
			}
			
			return 0;
		}
		
		/// <summary>
		/// Sets didProc and returns it. A procPct of 100 or more succeeds without drawing and
		/// leaves randNumRolled at its earlier value; otherwise the roll is the absolute draw mod
		/// 100 and fails only when above procPct.
		/// </summary>
		public bool RollAgainstProcPct()
		{
			double procPct = this.GetProcPctAtSkillLevel(this.currentSkillLevel);
			if (this.combatManager.UseCombatLogString())
			{
				this.combatManager.AddToCombatLog("\t" + this.owningSkill.GetOwner().GetNameForLog() 
					+ " will see if skill(" + this.GetSkillActionName() + ") procs");
			}
			
			if (procPct >= 100)
			{
				if (this.combatManager.UseCombatLogString())
				{
					this.combatManager.AddToCombatLog("\t" + this.GetSkillActionName() + " has " + procPct + "% chance to proc");
				}
			}
			else
			{
				// Example: a draw of -257 gives 257 and a roll of 57, which fails against procPct
				// 30, while any roll from 0 to 30 succeeds, 31 of the 100 values.
				this.randNumRolled = UnityEngine.Mathf.Abs(this.combatManager.GetNextRandomNumber());
				double percentChanceToProc = this.randNumRolled % 100;

				if (this.combatManager.UseCombatLogString())
				{
					this.combatManager.AddToCombatLog("\t\t" + this.GetSkillActionName() + " rolls to proc, "
																		+ "rolls:" + percentChanceToProc
																		+ " percentChanceToProc:" + procPct);
				}

				if (percentChanceToProc > procPct)
				{
					if (this.combatManager.UseCombatLogString())
					{
						this.combatManager.AddToCombatLog("\t\t\tTriggerAction Proc Failed");
					}
								
					this.didProc = false;
					return false;
				}
			}
			
			if (this.combatManager.UseCombatLogString())
			{
				this.combatManager.AddToCombatLog("\t\t\tTriggerAction Proc Successful!");
			}
			
			this.didProc = true;
			return true;
		}
	}
		
}
