/*
 * Holds a private state id and a private list of child states of the same type, so instances can
 * form a tree.
 */
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    public class BattleStateInfo
    {
        private string stateID
        {
            get;
            set;
        }
        private List<BattleStateInfo> children
        {
            get;
            set;
        }
    }
}
