/*
 * Holds shared GameObject names for the sandbox character and Animator hashes for its parameters
 * and states. Each hash property calls Animator.StringToHash on first access and stores the result
 * in a matching static field, using 0 to mean "not yet computed", so later reads return the cached
 * int. State hashes come from the short state names declared as constants here, not from
 * layer-qualified paths.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    public class MonocleSandboxConstants
    {
        #region Constants

        /// <summary>
        /// GameObject names; any lookup by name has to match these strings exactly, including case.
        /// </summary>
        public const string GAMEOBJECT_NAME_CHARACTER = "Character";
        public const string GAMEOBJECT_NAME_EFFECTCONTROLLER = "EffectControls";
        public const string GAMEOBJECT_NAME_PROPELEMENTPREFIX = "AttachedProp";
        /// <summary>
        /// Format string for numbered props: index 2 gives "AttachedProp2", which still starts with
        /// the prefix above.
        /// </summary>
        public const string GAMEOBJECT_NAME_PROPELEMENT = "AttachedProp{0}";

        #endregion

        #region Private Fields

        #region Parameters

        /// <summary>
        /// Parameter names are written inline in each property rather than as constants, so
        /// renaming a parameter in the controller means editing the string in its property.
        /// </summary>
        public static int ANIMATORPARAMETER_ISDEAD
        {
            get
            {
                return GetAnimatorHash("IsDead", ref parameter_isDead);
            }
        }

        public static int ANIMATORPARAMETER_ISWOUNDED
        {
            get
            {
                return GetAnimatorHash("IsWounded", ref parameter_isWounded);
            }
        }

        public static int ANIMATORPARAMETER_DOBASIC
        {
            get
            {
                return GetAnimatorHash("DoBasic", ref parameter_doBasic);
            }
        }

        public static int ANIMATORPARAMETER_DOSPECIAL
        {
            get
            {
                return GetAnimatorHash("DoSpecial", ref parameter_doSpecial);
            }
        }

        public static int ANIMATORPARAMETER_DOBUFF
        {
            get
            {
                return GetAnimatorHash("DoBuff", ref parameter_doBuff);
            }
        }

        public static int ANIMATORPARAMETER_DOIMPACT
        {
            get
            {
                return GetAnimatorHash("DoImpact", ref parameter_doImpact);
            }
        }

        public static int ANIMATORPARAMETER_DOFLOURISH
        {
            get
            {
                return GetAnimatorHash("DoFlourish", ref parameter_doFlourish);
            }
        }

        public static int ANIMATORPARAMETER_DOSUMMON
        {
            get
            {
                return GetAnimatorHash("DoSummon", ref parameter_doSummon);
            }
        }

        public static int ANIMATORPARAMETER_DOUNSUMMON
        {
            get
            {
                return GetAnimatorHash("DoUnsummon", ref parameter_doUnsummon);
            }
        }

        public static int ANIMATORPARAMETER_ISSTARTUP
        {
            get
            {
                return GetAnimatorHash("IsStartup", ref parameter_isStartup);
            }
        }

        public static int ANIMATORPARAMETER_IDLEVISIBILITY
        {
            get
            {
                return GetAnimatorHash("IdleVisibility", ref parameter_idleVisibility);
            }
        }

        /// <summary>
        /// Backing caches for the parameter hashes. Static ints start at 0, which triggers the
        /// first computation.
        /// </summary>
        private static int parameter_isDead;
        private static int parameter_isWounded;
        private static int parameter_doBasic;
        private static int parameter_doSpecial;
        private static int parameter_doBuff;
        private static int parameter_doImpact;
        private static int parameter_doFlourish;
        private static int parameter_doSummon;
        private static int parameter_doUnsummon;
        private static int parameter_isStartup;
        private static int parameter_idleVisibility;
        #endregion

        #region State Names

        /// <summary>
        /// Short state names; they must equal the state names in the Animator controller, spaces
        /// included, for the hashes to match.
        /// </summary>
        public const string ANIMATORSTATENAME_DEATH = "Death";
        public const string ANIMATORSTATENAME_STANDINGIDLE = "Standing Idle";
        public const string ANIMATORSTATENAME_WOUNDEDIDLE = "Wounded Idle";
        public const string ANIMATORSTATENAME_BASIC = "Basic";
        public const string ANIMATORSTATENAME_SPECIAL = "Special";
        /// <summary>
        /// ANIMATORSTATE_UNIQUE hashes this value and caches it in animatorState_Buff.
        /// </summary>
        public const string ANIMATORSTATENAME_UNIQUE = "Buff";
        public const string ANIMATORSTATENAME_IMPACT = "Impact";
        public const string ANIMATORSTATENAME_FLOURISH = "Flourish";
        public const string ANIMATORSTATENAME_SUMMON = "Summon";
        public const string ANIMATORSTATENAME_UNSUMMON = "Unsummon";

        #endregion

        #region States

        /// <summary>
        /// These hashes equal AnimatorStateInfo.shortNameHash and can be passed to Animator.Play.
        /// They differ from fullPathHash, which includes the layer name.
        /// </summary>
        public static int ANIMATORSTATE_DEATH
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_DEATH, ref animatorState_Death);
            }
        }

        public static int ANIMATORSTATE_STANDINGIDLE
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_STANDINGIDLE, ref animatorState_StandingIdle);
            }
        }

        public static int ANIMATORSTATE_WOUNDEDIDLE
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_WOUNDEDIDLE, ref animatorState_WoundedIdle);
            }
        }

        public static int ANIMATORSTATE_BASIC
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_BASIC, ref animatorState_Basic);
            }
        }

        public static int ANIMATORSTATE_SPECIAL
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_SPECIAL, ref animatorState_Special);
            }
        }

        public static int ANIMATORSTATE_UNIQUE
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_UNIQUE, ref animatorState_Buff);
            }
        }

        public static int ANIMATORSTATE_IMPACT
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_IMPACT, ref animatorState_Impact);
            }
        }

        public static int ANIMATORSTATE_FLOURISH
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_FLOURISH, ref animatorState_Flourish);
            }
        }

        public static int ANIMATORSTATE_SUMMON
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_SUMMON, ref animatorState_Summon);
            }
        }

        public static int ANIMATORSTATE_UNSUMMON
        {
            get
            {
                return GetAnimatorHash(ANIMATORSTATENAME_UNSUMMON, ref animatorState_Unsummon);
            }
        }

        /// <summary>
        /// Caches for the state hashes, filled lazily in the same way as the parameter caches.
        /// </summary>
        private static int animatorState_Death;
        private static int animatorState_StandingIdle;
        private static int animatorState_WoundedIdle;
        private static int animatorState_Basic;
        private static int animatorState_Special;
        private static int animatorState_Buff;
        private static int animatorState_Impact;
        private static int animatorState_Flourish;
        private static int animatorState_Summon;
        private static int animatorState_Unsummon;
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Computes the hash once through the ref field and returns the stored value after that. If
        /// StringToHash returned 0 for a name, that name would be rehashed on every read and give
        /// the same result.
        /// </summary>
        private static int GetAnimatorHash(string value, ref int hash)
        {
            if(hash == 0)
            {
                // Example: the first read of ANIMATORSTATE_DEATH finds animatorState_Death at 0,
                // hashes "Death" and stores the result; later reads skip this line.
                hash = Animator.StringToHash(value);
            }
            return hash;
        }

        #endregion
    }
}
