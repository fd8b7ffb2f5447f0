/*
 * Unity component that exposes one mission enemy's editing widgets: an id dropdown and input
 * fields for level and evo level, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_EditMissionEnemiesEnemyOrg : MonoBehaviour
    {
        public TMP_Dropdown enemyIdDropdown;
        public TMP_InputField enemyLevelInput;
        public TMP_InputField enemyEvoLevelInput;

        public CT_EditMissionEnemiesEnemyOrg() { }
    }
}
