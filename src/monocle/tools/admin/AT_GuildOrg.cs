/*
 * One selectable guild row in a list. The caller assigns guild before calling Populate, which
 * copies its name, leader name and motto into the labels. Left clicks toggle the selection
 * checkbox, and right clicks run the action set by SetOnRightClick.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_GuildOrg : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] public Toggle check;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI leaderNameText;
        [SerializeField] private TextMeshProUGUI mottoText;
        [SerializeField] private GameObject banSplash;

        public GuildInfo guild;
        private Action rightAction;

        /// <summary>
        /// Middle clicks do nothing, and so do right clicks when no action has been set.
        /// </summary>
        public void OnPointerClick(PointerEventData data)
        {
            if(data.button == PointerEventData.InputButton.Left)
            {
                this.check.isOn = !this.check.isOn;
            }
            else if(data.button == PointerEventData.InputButton.Right && rightAction != null)
            {
                this.rightAction();
            }
        }

        public void SetOnRightClick(Action action)
        {
            this.rightAction = action;
        }

        public void Populate()
        {
            this.gameObject.SetActive(true);
            nameText.SetText(this.guild.name);
            leaderNameText.SetText(this.guild.owner.name);
            mottoText.SetText(this.guild.motto);
        }
    }
}
