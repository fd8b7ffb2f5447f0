using UnityEngine;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.combat
{
    /// <summary>
    /// Snapshot of one combat card at the moment a log entry is made, so a replay can be checked
    /// against each logged step.
    /// </summary>
    public class CombatResultsLogCardInfo
    {
        public CombatResultsLogCardInfo()
        {
        }

        //possible card info
        public string cardDefinitionID;
        public string owner;
        public int combatCardIndex;
        public int health;
        public int level;
        public int evoLevel;
        public int equipmentLevel;
        public List<bool> equipmentAtSlots;

        /// <summary>
        /// Copies the card's values at call time. Every Log* method builds a new instance, so
        /// earlier entries keep their own level and health values.
        /// </summary>
        public void Populate(CombatCardState ccs)
        {
            cardDefinitionID = ccs.cardDefinitionInfo.cardDefinitionID;
            combatCardIndex = ccs.combatantIndex;
            // Health is stored as the integer from GetIntHealth, so any fractional health is not
            // recorded.
            health = ccs.GetIntHealth();
            owner = ccs.cardOwner.ToString();
            level = ccs.cardStateInfo.level;
            evoLevel = ccs.cardStateInfo.evoLevel;
            equipmentLevel = ccs.cardStateInfo.equipmentLevel;
            // Only the list reference is copied, so this entry shares the list with the card
            // state. Later changes to those slots show up in already-logged entries.
            equipmentAtSlots = ccs.cardStateInfo.equipmentAtSlots;
        }
    }

    /// <summary>
    /// Inputs needed to replay a fight. The seed and the start timestamp together make a run
    /// repeatable.
    /// </summary>
    public class CombatResultsLogStartInfo
    {
        public CombatResultsLogStartInfo()
        {
        }

        public string playerId;
        public string pvpOpponentId; //Uses to recreate field card when replaying.
        public string missionId; //Uses to recreate field card when replaying.
        public long combatSeed; //The combat seed.
        public long timeStamp; //The date and time when combat started.
    }

    /// <summary>
    /// Base of every replay action. The subclass constructor fixes actionInfoType, so a reader can
    /// branch on it without type checks.
    /// </summary>
    public abstract class CombatResultsLogActionInfo
    {
        public CombatResultsLogActionInfo(CombatResultsLogActionType type)
        {
            actionInfoType = type;
        }

        public long timeStamp; //Log the timestamp associated with the action.
        public CombatResultsLogActionType actionInfoType; //Every action info type will be associated with a specific CombatResultsLogActionType.
    }

    //Combat-Replay Start-Actions
    public class CombatResultsLogCombatantJoinedInfo : CombatResultsLogActionInfo //CombatResultsLogActionType.NewCombatantJoined
    {
        public CombatResultsLogCombatantJoinedInfo() : base(CombatResultsLogActionType.NewCombatantJoined)
        {
        }

        public CombatResultsLogCardInfo newCombatant;
    }

    //Combat-Replay Core-Actions
    public class CombatResultsLogSkillUsedInfo : CombatResultsLogActionInfo //CombatResultsLogActionType.SkillUsed
    {
        public CombatResultsLogSkillUsedInfo() : base(CombatResultsLogActionType.SkillUsed)
        {
        }

        public CombatResultsLogCardInfo skillUser;
        public CombatResultsLogCardInfo skillTarget;
        public string skillUsed; //The skill id.

    }

    public class CombatResultsLogTagActionInfo : CombatResultsLogActionInfo //CombatResultsLogActionType.CombatantTaggedOut
    {
        public CombatResultsLogTagActionInfo() : base(CombatResultsLogActionType.CombatantTaggedOut)
        {
        }

        public CombatResultsLogCardInfo combatantTaggingOut;
        public CombatResultsLogCardInfo combatantTaggingIn;
    }

    public class CombatResultsLogNewCardStateInfo : CombatResultsLogActionInfo //CombatResultsLogActionType.CombatantStateChanged
    {
        public CombatResultsLogNewCardStateInfo() : base(CombatResultsLogActionType.CombatantStateChanged)
        {
        }

        public CombatResultsLogCardInfo combatantThatChangedState;
    }

    public class CombatResultsLogEndInfo
    {
        public CombatResultsLogEndInfo()
        {
        }

        public bool didPlayerWin;
        public int totalDamage; //Sum of damages done by all combatants.
        public int totalHealed; //Sum of heals by all combatants.
        public long timeStamp; //The date and time when combat ended.

        //Game stats
        public long totalElapsedTime; //The total time (including autoplay time in real-time seconds) taken to reach the combat results page. This will include simulation-time.
        public double totalAutoplayTime; //this is a float coming from minimonoHelper.timeAutoplaying

        //Validation-Data
        //repeatableness is defined by <seed, startDatetime> and validateableness is defined by the following validation data:
        public int rngPullLastValue; //Value of the last RNG pull during simulation
        public int rngPullCount; //Total count for rng pulls done during simulation
    }

    /// <summary>
    /// Whole record of one fight: the start info, then actions in the order they were logged, then
    /// end stats.
    /// </summary>
    public class CombatResultsLogInfo
    {
        public CombatResultsLogInfo()
        {
        }

        public CombatResultsLogStartInfo combatActionLogStartInfo;
        public List<CombatResultsLogActionInfo> actionLog;
        public CombatResultsLogEndInfo combatResultsLogEndInfo;

        /// <summary>
        /// Must be called before any Log* or EndCombat call. It creates the action list and end
        /// info those methods write into, and calling it again discards everything logged so far.
        /// </summary>
        public void Initialize(string playerID, long combatSeed, long timeStamp, string pvpOpponentId, string missionId)
        {
            combatActionLogStartInfo = new CombatResultsLogStartInfo();
            actionLog = new List<CombatResultsLogActionInfo>();
            combatResultsLogEndInfo = new CombatResultsLogEndInfo();

            combatActionLogStartInfo.playerId = playerID;
            combatActionLogStartInfo.combatSeed = combatSeed;
            combatActionLogStartInfo.timeStamp = timeStamp;
            combatActionLogStartInfo.pvpOpponentId = pvpOpponentId;
            combatActionLogStartInfo.missionId = missionId;
        }

        /// <summary>
        /// Appends to the end of actionLog, so list order is call order rather than timestamp
        /// order.
        /// </summary>
        public void LogCombatantJoined(CombatCardState combatant, long timeStamp)
        {
            CombatResultsLogCombatantJoinedInfo logInfo = new CombatResultsLogCombatantJoinedInfo();

            logInfo.newCombatant = new CombatResultsLogCardInfo();
            logInfo.newCombatant.Populate(combatant);

            logInfo.timeStamp = timeStamp; //Log the timestamp associated with the action.

            actionLog.Add(logInfo);
        }

        /// <summary>
        /// Both cards are snapshotted at the same moment, before any state change the tag applies
        /// afterwards.
        /// </summary>
        public void LogCombatantTagged(CombatCardState combatantTaggingOut, CombatCardState combatantTaggingIn, long timeStamp)
        {
            CombatResultsLogTagActionInfo logInfo = new CombatResultsLogTagActionInfo();

            logInfo.combatantTaggingIn = new CombatResultsLogCardInfo();
            logInfo.combatantTaggingIn.Populate(combatantTaggingIn);
            logInfo.combatantTaggingOut = new CombatResultsLogCardInfo();
            logInfo.combatantTaggingOut.Populate(combatantTaggingOut);

            logInfo.timeStamp = timeStamp; //Log the timestamp associated with the action.

            actionLog.Add(logInfo);
        }

        public void LogCombatantStateChanged(CombatCardState combatant, long timeStamp)
        {
            CombatResultsLogNewCardStateInfo logInfo = new CombatResultsLogNewCardStateInfo();

            logInfo.combatantThatChangedState = new CombatResultsLogCardInfo();
            logInfo.combatantThatChangedState.Populate(combatant);

            logInfo.timeStamp = timeStamp; //Log the timestamp associated with the action.

            actionLog.Add(logInfo);
        }

        /// <summary>
        /// Logs who used which skill. The skill's owner is captured at call time, and the input
        /// target is read before the skill's Reset clears it.
        /// </summary>
        public void LogSkillUsed(Skill skillCurrentlyResolving, long timeStamp)
        {
            CombatResultsLogSkillUsedInfo logInfo = new CombatResultsLogSkillUsedInfo();

            logInfo.skillUser = new CombatResultsLogCardInfo();
            logInfo.skillUser.Populate(skillCurrentlyResolving.GetOwner());
            logInfo.skillUsed = skillCurrentlyResolving.skillId; //This whole scheme of one skillName per action will be problematic in cases where we want to support different types of skill actions.
            // Skills with no single input target, such as all-enemy actions, leave skillTarget
            // null, so readers must accept a missing target.
            if (skillCurrentlyResolving.GetInputTarget() != null) //Note::If for instance a skill uses an EnemyAll type of skill-action type, there will be no skillTarget, hence -> Target might got to be optional.
            {
                logInfo.skillTarget = new CombatResultsLogCardInfo();
                logInfo.skillTarget.Populate(skillCurrentlyResolving.GetInputTarget());
            }

            logInfo.timeStamp = timeStamp; //Log the timestamp associated with the action.

            actionLog.Add(logInfo);
        }

        //A combat-end event when called will be logging:
        //1. whether did player win or not.
        //2. total combat-damage(damage-caused by all combatants)
        //3. total combat-heal(healing-made by all combatants)
        public void EndCombat(bool didPlayerWin, long timeStamp,
            long totalElapsedTime, double totalAutoplayTime, int totalDamage, int totalHealed,
            int rngPullLastValue, int rngPullCount)
        {
            //Record the events passed in-param
            combatResultsLogEndInfo.didPlayerWin = didPlayerWin;
            combatResultsLogEndInfo.timeStamp = timeStamp;
            // The last RNG value and the pull count let a server rerun the fight from the seed and
            // confirm it used the same number of pulls.
            combatResultsLogEndInfo.rngPullLastValue = rngPullLastValue;
            combatResultsLogEndInfo.rngPullCount = rngPullCount;
            combatResultsLogEndInfo.totalDamage = totalDamage;
            combatResultsLogEndInfo.totalHealed = totalHealed;
            combatResultsLogEndInfo.totalElapsedTime = totalElapsedTime;
            combatResultsLogEndInfo.totalAutoplayTime = totalAutoplayTime;
        }
    }
}
