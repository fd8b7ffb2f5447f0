/*
 * Models Ftue phases as serializable config. FtueRulesModel holds a combat seed and a list of
 * FtuePhase. Each phase maps version ids to an FtuePhaseVersion, and each version holds step data
 * plus named sequences of strings. The lookups return null rather than throwing when a requested
 * key is not in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class FtuePhaseStepData
    {
        public string startTrigger;
        public string firstBattleMissionID;
        public string storePackID;
    }

    [Serializable]
    public class FtuePhaseVersion
    {
        public FtuePhaseStepData stepData;
        public Dictionary<string, List<string>> sequenceVariants;

        /// <summary>
        /// Resolves a sequence in this order. A null name returns the first entry in the
        /// dictionary's enumeration order. A present name returns its own list. An unknown name
        /// logs a warning and falls back to the "default" entry, or returns null if there is none.
        /// </summary>
        public List<string> GetVariantSequence(string variantName)
        {
            if ( sequenceVariants == null )
            {
                Debug.LogError( "FtuePhaseVersion does not contain any variants" );
            }

            if ( variantName == null )
            {
                return sequenceVariants.First().Value;
            }

            if ( sequenceVariants.ContainsKey( variantName ) )
            {
                return sequenceVariants[variantName];
            }
            else
            {
                Debug.LogWarning( "FtuePhaseVersion does not contain a variant named:" + variantName );
                if ( sequenceVariants.ContainsKey( "default" ) )
                {
                    return sequenceVariants["default"];
                }
            }

            return null;

        }
    }

    [Serializable]
    public class FtuePhase
    {
        public string id;

        public string currentVersion;

        public Dictionary<string, FtuePhaseVersion> versions;

        /// <summary>
        /// Returns null when currentVersion is not a key of versions.
        /// </summary>
        public FtuePhaseVersion GetCurrentVersion()
        {
            if ( versions.ContainsKey( currentVersion ) )
            {
                return versions[currentVersion];
            }

            return null;
        }

        public FtuePhaseVersion GetVersion(string versionId)
        {
            if (versions.ContainsKey(versionId))
            {
                return versions[versionId];
            }

            return null;
        }

        /// <summary>
        /// Returns true only when the current version's startTrigger matches the name of
        /// FtueSequenceData.TriggerNames.Automatic by ordinal, case-sensitive string equality. Any
        /// other trigger string gives false.
        /// </summary>
        public bool IsMandatoryFlow()
        {
            FtuePhaseVersion data = GetCurrentVersion();

            //If there is no trigger type as mandatory flow in phase configuration, return false
            if ( !data.stepData.startTrigger.Equals( FtueSequenceData.TriggerNames.Automatic.ToString() ) )
            {
                return false;
            }

            return true;
        }
    }

    [Serializable]
    public class FtueRulesModel
    {
        public long ftueCombatSeed;

        public List<FtuePhase> ftuePhases;

        public FtueRulesModel()
        {
            ftuePhases = new List<FtuePhase>();
        }

    }
}
