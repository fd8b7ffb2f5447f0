/*
 * A single member row in the guild detail list: Populate shows the row and sets the player name,
 * and the rank image is left unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_GuildMemberEntryOrg : MonoBehaviour
    {
        [SerializeField] private Image rankImage;
        [SerializeField] private TextMeshProUGUI nameText;

        public void Populate(string playerName)
        {
            this.gameObject.SetActive(true);
            nameText.SetText(playerName);
        }
    }
}
