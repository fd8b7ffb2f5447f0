using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
	/// <summary>
	/// A reusable record of one skill action's outcome against one target. Instances live in a pool
	/// and are recycled through Reset rather than reallocated.
	/// </summary>
	[System.Serializable]
	public class SkillActionResult
	{
		public enum SkillActionResultFlag
		{
			None = 0,
			Taunt = 1,				// causes forced targeting
			BuffStat = 2,			// buffs a stat by an amount for X turns
			DebuffStat = 3,			// debuffs a stat by an amount for X turns
			Stunned = 4,			// causes skipped turns for X turns
			Stealthed = 5,			// stealth for X turns. avoids targeting for X turns
			Exposed = 6,			// allows stealthed characters to be targeted for X turns
			DamageOverTime = 7,		// damage tick for x turns
			ImmuneToHealing = 8,    // removes ability to heal damage for X turns
			ImmuneToStun = 9,       // immune to stun for X turns
			IgnoreHealImmunity = 10,    // ignore healing immunity for X turns
			IgnoreStunImmunity = 11,    // ignore stun immunity for X turns
			IgnoreTaunt = 12,			// ignore taunt for X turns
			IgnoreStealth = 13			// ignore stealth for X turns
		}

		/// <summary>
		/// Bit flags, so one result can carry several outcomes at once, e.g. Immune and Resist
		/// together when both checks fail.
		/// </summary>
		[System.Flags]
		public enum DamageResultFlag
		{
			None = 0,
			Critical = (1 << 0),
			Dodge = (1 << 1),
			Defend = (1 << 2),
			Resist = (1 << 3),
			Immune = (1 << 4)
		}

		public bool isUsed;
		/// <summary>
		/// Reset sets this to true, so a recycled slot counts as a proc until something clears it.
		/// </summary>
		public bool didProc;						// true if this action had a successful proc, false if it was resisted
		
		public CombatCardState actor;							// who started this skill?
		public Skill skillSource;								// what skill did this come from?
		public SkillAction skillActionSource;					// what skill action caused this result
		public CombatCardState target;							// who was targeted by the above functions
		public CombatCardState allyToTrigger;					// which team member should try triggering this turn (based on this skill result)
		public CombatCardState targetToTriggerTag;				// who was the primary target of attack

		public int damageAmount;
		public int healAmount;					// set if this is to heal
		public int resurrectHealAmount;			// set if this is to heal to a dead card
		public bool hasDuration;
		public int duration;					// duration of any DOT, debuff, buff, etc
		public bool isLeaderSkill;				// if this is a leader skill result, we ignore the skill level for all calcs
		public bool isPermanant;				// if this is true, then duration doesn't apply

		// for status effects
		public SkillActionResultFlag skillActionResultFlag;			// what status is being applied
		/// <summary>
		/// Holds the per-tick value for statuses that need one; AttackDotSkillAction stores the
		/// damage from CalculateDamageForTarget here.
		/// </summary>
		public int skillActionResultFlagAmount;						// ex: DOT value
		public SkillActionResultFlag skillActionResultFlagToRemove;	// used for the removal flags (debuff immunity and buff immunity)
		public DamageResultFlag damageResultFlag;
		public int cooldownChange; // override local cooldown last turn
		public int numDebuffsToRemove;// for removal skillActions only
		public int numBuffsToRemove;// for removal skillActions only
		// for buffs/debuffs
		public SkillAction.BuffStats affectedBuffStat;
		// only one of these amounts should be used at a time
		public float statAddAmount;
		public float statAddPctAmount;
		public float turnMeterAddPctAmount;

		public SkillActionResult()
		{
		}

		/// <summary>
		/// Returns the slot to its unused state. Every field that CopyTo copies is cleared here
		/// except skillActionResultFlagAmount, which keeps its previous value.
		/// </summary>
		public void Reset()
		{
			isUsed = false;
			// Defaults to a successful proc; only a later step that records a failure clears it.
			didProc = true;

			skillSource = null;
			actor = null;
			target = null;
			allyToTrigger = null;
			targetToTriggerTag = null;
			skillActionSource = null;

			damageAmount = 0;
			healAmount = 0;
			resurrectHealAmount = 0;
			duration = 0;
			hasDuration = false;
			isLeaderSkill = false;
			isPermanant = false;

			skillActionResultFlag = SkillActionResultFlag.None;
			skillActionResultFlagToRemove = SkillActionResultFlag.None;
			affectedBuffStat = SkillAction.BuffStats.None;
			damageResultFlag = DamageResultFlag.None;

			statAddAmount = 0.0f;
			statAddPctAmount = 0.0f;
			turnMeterAddPctAmount = 0.0f;
			cooldownChange = 0;
			numDebuffsToRemove = 0;
			numBuffsToRemove = 0;
		}

		/// <summary>
		/// Folds this result into mergeTarget when both carry the same duration-based status.
		/// Returns true only when the merge happened; on false neither result has been changed.
		/// </summary>
		public bool MergeWith(SkillActionResult mergeTarget)
		{
			// for now lets just merge status effect results 
			if (mergeTarget.skillActionResultFlag != this.skillActionResultFlag)
			{
				return false;
			}

			// Only these flags merge. Stunned, DamageOverTime, buffs and debuffs always fall
			// through and return false, so each stays a separate result.
			if (skillActionResultFlag == SkillActionResult.SkillActionResultFlag.IgnoreTaunt ||
				skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Exposed ||
				skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Stealthed ||
				skillActionResultFlag == SkillActionResult.SkillActionResultFlag.Taunt ||
				skillActionResultFlag == SkillActionResult.SkillActionResultFlag.IgnoreStealth ||
				skillActionResultFlag == SkillActionResult.SkillActionResultFlag.ImmuneToHealing ||
				skillActionResultFlag == SkillActionResult.SkillActionResultFlag.ImmuneToStun )
			{
				if (mergeTarget.hasDuration && this.hasDuration)
				{
					// Keeps the longer of the two durations instead of adding them: 2 turns merged
					// with 3 turns gives 3, not 5.
					mergeTarget.duration = Mathf.Max(this.duration, mergeTarget.duration);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Copies every field to copyTarget except skillActionResultFlagAmount. Object references
		/// such as actor and target are shared, not cloned.
		/// </summary>
		public void CopyTo(SkillActionResult copyTarget)
		{
			copyTarget.isUsed = this.isUsed;
			copyTarget.didProc = this.didProc;

			copyTarget.actor = this.actor;
			copyTarget.skillSource = this.skillSource;
			copyTarget.target = this.target;
			copyTarget.allyToTrigger = this.allyToTrigger;
			copyTarget.targetToTriggerTag = this.targetToTriggerTag;
			copyTarget.skillActionSource = this.skillActionSource;

			copyTarget.damageAmount = this.damageAmount;
			copyTarget.healAmount = this.healAmount;
			copyTarget.resurrectHealAmount = this.resurrectHealAmount;
			copyTarget.hasDuration = this.hasDuration;
			copyTarget.duration = this.duration;
			copyTarget.isLeaderSkill = this.isLeaderSkill;
			copyTarget.isPermanant = this.isPermanant;

			copyTarget.skillActionResultFlag = this.skillActionResultFlag;
			copyTarget.skillActionResultFlagToRemove = this.skillActionResultFlagToRemove;
			copyTarget.damageResultFlag = this.damageResultFlag;
			copyTarget.affectedBuffStat = this.affectedBuffStat;

			copyTarget.statAddAmount = this.statAddAmount;
			copyTarget.statAddPctAmount = this.statAddPctAmount;
			copyTarget.turnMeterAddPctAmount = this.turnMeterAddPctAmount;
			copyTarget.cooldownChange = this.cooldownChange;
			copyTarget.numDebuffsToRemove = this.numDebuffsToRemove;
			copyTarget.numBuffsToRemove = this.numBuffsToRemove;
		}
	}
}
