/*
 * Concrete unique skill that only reports its type as Unique1; all trigger behaviour comes from
 * UniqueSkill.
 */
using jalvabex.prirovex.monocle.characterEditor;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class UniqueSkill1 : UniqueSkill
    {
        public UniqueSkill1() : base()
        {
        }

        public override SkillTypes GetSkillType()
        {
            return SkillTypes.Unique1;
        }
    }
}
