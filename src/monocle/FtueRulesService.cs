/*
 * Parses JSON rules text with LitJson into a phase model and answers lookups on it. Read must run
 * first: until then GetFtuePhases and GetFirstFtuePhase return null. Read also builds a list of
 * every variant name found across all phases and versions.
 */
using System;
using System.Collections.Generic;
using LitJson;


namespace jalvabex.prirovex.monocle
{
	[System.Serializable]
	public class FtueRulesService
	{
		private FtueRulesModel ftueRulesModel {get;set;}
		protected string version;

		private List<String> ftueVariantsList = new List<string>();

		public void Read(string txt, string newVersion)
		{
			ftueRulesModel = JsonMapper.ToObject<FtueRulesModel>(txt);
			version = newVersion;

			UnityEngine.Debug.Log("FtueRulesService Loaded"+LitJson.JsonMapper.ToJson(ftueRulesModel));

			// Clearing first makes a second Read replace the variant list rather than add to it,
			// and Contains keeps each name once, in first-seen order.
			ftueVariantsList.Clear();
			foreach(FtuePhase phase in ftueRulesModel.ftuePhases)
			{
				foreach(KeyValuePair<string,FtuePhaseVersion> entry in phase.versions)
				{
					FtuePhaseVersion phaseVersion = entry.Value;
					foreach(String variant in phaseVersion.sequenceVariants.Keys)
					{
						if(!ftueVariantsList.Contains(variant))
						{
							ftueVariantsList.Add(variant);
						}
					}
				}
			}
		}

		public List<String> GetFtueVariantsList()
		{
			return ftueVariantsList;
		}

		public string GetVersion()
		{
			return version;
		}

		public long GetFtueCombatSeed()
		{
			return ftueRulesModel.ftueCombatSeed;
		}		
		
		public List<FtuePhase> GetFtuePhases()
		{
			if( ftueRulesModel == null )
			{
				return null;
			}
			
			return ftueRulesModel.ftuePhases;
		}
		
		/// <summary>
		/// Returns the first phase, in rules order, whose IsMandatoryFlow is true, or null if none
		/// is.
		/// </summary>
		public FtuePhase GetFirstFtuePhase()
		{
			if( ftueRulesModel == null )
			{
				return null;
			}
			
			for( int i=0; i<ftueRulesModel.ftuePhases.Count; i++)
			{
				FtuePhase phase = ftueRulesModel.ftuePhases[i];	
				if( phase.IsMandatoryFlow() )
				{
					return phase;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Exact string match on id; an unknown id gives null.
		/// </summary>
		public FtuePhase GetFtuePhase( string phaseID)
		{			
			// Not efficient but can be used for debug purposes
			foreach(FtuePhase phase in ftueRulesModel.ftuePhases)
			{
				if(phase.id.Equals(phaseID))
				{
					return phase;
				}
			}
			
			return null;
		}
	}
}
