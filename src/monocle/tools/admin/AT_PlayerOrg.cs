/*
 * Shows one player as a row in the admin player list. A left click toggles the row's checkbox and
 * a right click runs the action set by SetOnRightClick, if one was set. Populate reads the public
 * player field, so that field must be set first. It shows the name, id and friend code, the gold
 * balance, the combined gem balance and the ban overlay.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_PlayerOrg : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        public Toggle check;
        [SerializeField]
        TextMeshProUGUI nameText;
        [SerializeField]
        TextMeshProUGUI idText;
        [SerializeField]
        TextMeshProUGUI codeText;
        [SerializeField]
        TMP_InputField goldText;
        [SerializeField]
        TMP_InputField gemsText;
        [SerializeField]
        GameObject banSplash;

        public AdminPlayerInfo player;
        Action rightAction;

        public void OnPointerClick(PointerEventData data)
        {
            if (data.button == PointerEventData.InputButton.Left)
            {
                check.isOn = !check.isOn;
            }
            else if (data.button == PointerEventData.InputButton.Right)
            {
                if (rightAction != null)
                {
                    rightAction();
                }
            }
        }

        public void SetOnRightClick(Action action)
        {
            rightAction = action;
        }

        public void Populate()
        {
            // A null inventory is treated as empty, so every balance shows 0.
            var inv = player.inventory ?? new List<InventoryInfo>();
            gameObject.SetActive(true);
            nameText.SetText(player.name);
            idText.SetText(player.id);
            codeText.SetText(player.friendCode);
            int gold = GetBalance("Gold", inv);
            goldText.text = gold.ToString();
            var gemPaid = GetBalance("GemPaid", inv);
            var gemEarned = GetBalance("GemEarned", inv);
            // Gems are shown as paid plus earned, so 30 paid and 12 earned shows 42.
            gemsText.text = (gemPaid + gemEarned).ToString();
            banSplash.SetActive(player.banned);
        }

        private int GetBalance(string currency, List<InventoryInfo> inv)
        {
            // This returns the first entry whose name matches exactly, and 0 when there is none.
            var item = inv.Find(ie => ie.itemName == currency);
            return item == null ? 0 : item.itemQuantity;
        }
    }
}
