/*
 * Holds one card's serializable definition: identity, tags, skills, asset location, base stats,
 * per-evolution multipliers for power, wits and agility, and derived stats, each tied to one of
 * those three base stats by its subclass. Initialize gives each derived value its combat stat
 * identifier. GetDerivedStatValue calls GetBaseStatValue, which picks the base stat and evolution
 * multiplier from the derived value's runtime type, then applies the caller's adjustments and the
 * derived value's own initial value and multiplier.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.combat;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class CardDefinitionInfo
	{
		public bool isHidden;
		public string cardDefinitionID = String.Empty;
		public List<string> tags = new List<string>();
		public List<SkillDefinitionInfo> skillsList = new List<SkillDefinitionInfo>();
		public int firstEvoLevel = 1;

		public string showName = String.Empty;
		public string legendType = String.Empty;

		public string assetsBundle = String.Empty;
		public string attackRange = String.Empty;

		[HideInInspector]
		public string pathInBundle = String.Empty;
		
		public bool isPlayable = true;
		
		public string equipmentProgressionDefID = String.Empty;
		
		// base stats
		public int power = 100;
		public int wits = 100;
		public int agility = 100;
		public int speed = 100;
		public double criticalMultiplier = 1;
		public double persistence = 1;
		public double resistance = 1;
		public double normalCriticalProtection = 1;
		public double specialCriticalProtection = 1;
		public double normalEvasion = 1;
		public double specialEvasion = 1;
		
		// evolve modifiers change
		public double[] powerEvoMultipliers = new double[] {1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0};
		public double[] witsEvoMultipliers = new double[] {1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0};
		public double[] agilityEvoMultipliers = new double[] {1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0};

		// "derived" stat values added
		public DerivedPowerStatValue normalAttack = new DerivedPowerStatValue();
		public DerivedWitsStatValue specialAttack = new DerivedWitsStatValue();

		public DerivedPowerStatValue normalDefense = new DerivedPowerStatValue();
		public DerivedWitsStatValue specialDefense = new DerivedWitsStatValue();

		public DerivedAgilityStatValue normalCriticalRate = new DerivedAgilityStatValue();
		public DerivedAgilityStatValue specialCriticalRate = new DerivedAgilityStatValue();

		public DerivedWitsStatValue normalPierce = new DerivedWitsStatValue();
		public DerivedWitsStatValue specialPierce = new DerivedWitsStatValue();

		public DerivedAgilityStatValue normalAccuracy = new DerivedAgilityStatValue();
		public DerivedAgilityStatValue specialAccuracy = new DerivedAgilityStatValue();

		public DerivedPowerStatValue health = new DerivedPowerStatValue();
		
		/// <summary>
		/// A derived value is initalValue plus the scaled base stat times multiplier, so the
		/// defaults 50 and 0.5 turn a scaled stat of 100 into 100.
		/// </summary>
		public abstract class DerivedStatValue
		{
			/// <summary>
			/// Set only through the subclasses' SetStat, which Initialize calls; before that it
			/// holds the enum's default value.
			/// </summary>
			public SkillAction.Stats Stat;
			public abstract SkillAction.Stats GetBaseStat();
			public double initalValue = 50;
			public double multiplier = 0.5;
		}

		public class DerivedPowerStatValue : DerivedStatValue
		{
			public void SetStat(SkillAction.Stats stat)
			{
				this.Stat = stat;
			}

			public override SkillAction.Stats GetBaseStat()
			{
				return SkillAction.Stats.Power;
			}
		}

		public class DerivedWitsStatValue : DerivedStatValue
		{
			public void SetStat(SkillAction.Stats stat)
			{
				this.Stat = stat;
			}

			public override SkillAction.Stats GetBaseStat()
			{
				return SkillAction.Stats.Wits;
			}
		}

		public class DerivedAgilityStatValue : DerivedStatValue
		{
			public void SetStat(SkillAction.Stats stat)
			{
				this.Stat = stat;
			}

			public override SkillAction.Stats GetBaseStat()
			{
				return SkillAction.Stats.Agility;
			}
		}

		/// <summary>
		/// A new derived field gets no stat identifier unless it is also paired here.
		/// </summary>
		public void Initialize()
		{
			this.normalAttack.SetStat(SkillAction.Stats.NormAttack);
			this.specialAttack.SetStat(SkillAction.Stats.SpecAttack);

			this.normalDefense.SetStat(SkillAction.Stats.NormDefense);
			this.specialDefense.SetStat(SkillAction.Stats.SpecDefense);

			this.normalCriticalRate.SetStat(SkillAction.Stats.NormCritRate);
			this.specialCriticalRate.SetStat(SkillAction.Stats.SpecCritRate);

			this.normalPierce.SetStat(SkillAction.Stats.NormPierce);
			this.specialPierce.SetStat(SkillAction.Stats.SpecPierce);

			this.normalAccuracy.SetStat(SkillAction.Stats.NormAccuracy);
			this.specialAccuracy.SetStat(SkillAction.Stats.SpecAccuracy);

			this.health.SetStat(SkillAction.Stats.MaxHealth);
		}

		public string GetLocKeyForName ()
		{
			return "kLang_Card." + this.cardDefinitionID;
		}
		
		public string GetLocKeyForDescription()
		{
			return "kLang_Card_Desc." + this.cardDefinitionID;
		}

		public string GetLocKeyForShortDescription()
		{
			return "kLang_Card_Short_Desc." + this.cardDefinitionID;
		}
		
		/// <summary>
		/// Returns the base stat plus level times the evolution multiplier, rounded to an int;
		/// power 100, level 10 and multiplier 1.5 give 115. A null argument returns 0, and a
		/// subclass not tested below leaves the base at 0 and the multiplier at 1, so the result is
		/// just the level.
		/// </summary>
		public int GetBaseStatValue(int level, int evoLevel, DerivedStatValue psv)
		{
			if (psv == null)
			{
				return 0;
			}

			int baseStat = 0;
			double evoMult = 1;

			if (psv is DerivedPowerStatValue)
			{
				baseStat = power;

				if (evoLevel - 1 > powerEvoMultipliers.Length)
				{
					Debug.LogError("evoLevel - 1 > powerEvoMultipliers.Length");

				}
				evoMult = powerEvoMultipliers[evoLevel - 1];
			}
			else if (psv is DerivedWitsStatValue)
			{
				baseStat = wits;

				if (evoLevel - 1 > witsEvoMultipliers.Length)
				{
					Debug.LogError("evoLevel - 1 > witsEvoMultipliers.Length");
				}
				evoMult = witsEvoMultipliers[evoLevel - 1];
			}
			else if (psv is DerivedAgilityStatValue)
			{
				baseStat = agility;

				if (evoLevel - 1 > agilityEvoMultipliers.Length)
				{
					Debug.LogError("evoLevel - 1 > agilityEvoMultipliers.Length");
				}
				evoMult = agilityEvoMultipliers[evoLevel - 1];
			}

			// Convert.ToInt32 rounds halves to even: 100 + 3 * 1.5 = 104.5 gives 104, while 100 +
			// 1 * 1.5 = 101.5 gives 102.
			return Convert.ToInt32(baseStat + (level * evoMult));
		}

		/// <summary>
		/// Adds the flat bonus, grows that by baseStatAddPct as a fraction, scales it by
		/// baseStatMultiplierIn, then maps it through the derived value. For example, base 110 plus
		/// 10 gives 120, pct 0.25 gives 150, multiplier 1 keeps 150, and the defaults 50 and 0.5
		/// give 125.
		/// </summary>
		public double GetDerivedStatValue(
			int level, 
			int evoLevel, 
			DerivedStatValue psv,
			float baseStatMultiplierIn, 
			float baseStatAdd, 
			float baseStatAddPct)
		{
			if (psv == null)
			{
				return 0;
			}
			
			var baseStative = GetBaseStatValue(level, evoLevel, psv);

			double stat = baseStative + baseStatAdd;
			stat += stat * baseStatAddPct;
			stat *= baseStatMultiplierIn;
			stat = psv.initalValue + (stat * psv.multiplier);
			
			return stat;
		}
		
		/// <summary>
		/// A null or empty filter counts as a match. Otherwise the result is true if any requested
		/// tag equals any card tag under case-sensitive ordinal comparison.
		/// </summary>
		public bool DoesCardHaveAnyTags(List<string> tagsList)
		{
			if (tagsList == null || tagsList.Count == 0)
			{
				return true;
			}
			
			bool hasTag = false;
			for (int i = 0; i < tagsList.Count; i++)
			{
				for (int j = 0; j < this.tags.Count; j++)
				{
					if (this.tags[j].Equals(tagsList[i]))
					{
						hasTag = true;
					}
				}
			}
			return hasTag;
		}

		/// <summary>
		/// Also true for a null or empty filter; returns false at the first requested tag the card
		/// lacks.
		/// </summary>
		public bool DoesCardHaveAllTags(List<string> tagsList)
		{
			if (tagsList == null || tagsList.Count == 0)
			{
				return true;
			}
			
			for (int i = 0; i < tagsList.Count; i++)
			{
				bool hasTag = false;
				for (int j = 0; j < this.tags.Count; j++)
				{
					if (this.tags[j].Equals(tagsList[i]))
					{
						hasTag = true;
					}
				}
				
				if (!hasTag)
				{
					return false;
				}
			}
			return true;
		}
	}
}
