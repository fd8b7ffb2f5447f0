/*
 * Environment skill kind that is not manual and carries tags taken from its skill definition, so
 * callers can ask whether any given tag matches one of them.
 */
using UnityEngine;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.combat
{
	public class EnvironmentSkill : Skill
	{
		private List<string>			environmentTags										= new List<string>();

		public EnvironmentSkill()
		{
		}

		public override SkillTypes	GetSkillType()
		{
			return SkillTypes.Environment;
		}

		public override bool		IsManualType()
		{
			return false;
		}

		/// <summary>
		/// Returns true at the first string in tagsToCheck that equals a stored tag, using
		/// case-sensitive string Equals; an empty list on either side gives false.
		/// </summary>
		public bool					HasTag(List<string> tagsToCheck)
		{
			foreach (string tag in tagsToCheck)
			{
				for (int i = 0; i < environmentTags.Count; ++i)
				{
					if (tag.Equals(environmentTags[i]))
					{
						return true;
					}
				}
			}

			return false;
		}


		public override void		CopySkillDefinitionInfoToWrapperData()
		{
			base.CopySkillDefinitionInfoToWrapperData();
			// Assigns the definition's list itself, so wrapper and definition share one list
			// object.
			environmentTags									= skillDefinitionInfo.environmentTags;
		}
		
		public override void		CopyWrapperDataToSkillDefinitionInfo()
		{
			base.CopyWrapperDataToSkillDefinitionInfo();
			skillDefinitionInfo.environmentTags				= environmentTags;
		}
	}
}
