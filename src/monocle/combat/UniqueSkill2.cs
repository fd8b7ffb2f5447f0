/*
 * Concrete unique skill that only reports its type as Unique2; all trigger behaviour comes from
 * UniqueSkill.
 */
using jalvabex.prirovex.monocle.characterEditor;
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
    public class UniqueSkill2 : UniqueSkill
    {
        public UniqueSkill2() : base()
        {
        }

        public override SkillTypes GetSkillType()
        {
            return SkillTypes.Unique2;
        }
    }
}
