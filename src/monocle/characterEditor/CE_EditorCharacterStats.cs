/*
 * Holds a character id and an ordered list of stat name and value pairs, both kept as strings.
 * AddStat always appends, so a repeated name gives a second entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.characterEditor
{
	public class CE_EditorCharacterStats
	{
		/// <summary>
		/// Serializable so list entries are saved as plain name and value fields.
		/// </summary>
		[Serializable]
		public class CharacterStat
		{
			public string statName;
			public string statValue;
		}

		public string charID;
		public List<CharacterStat> charStatsList = new List<CharacterStat>();

		public void AddStat(string statName, string statValue)
		{
			CharacterStat newStat = new CharacterStat();
			newStat.statName = statName;
			newStat.statValue = statValue;
			charStatsList.Add(newStat);
		}
	}
}
