/*
 * Guild detail screen for the admin tool. Populate fills in the name, ID, leader and member rows
 * and shows the motto through the context panel. The reset buttons ask the main view for a changed
 * guild record and repopulate from it. Closing destroys the member rows and clears the panel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_GuildDetailsOrg : MonoBehaviour
    {
        [SerializeField] private GameObject dangerZone;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI internalIDText;
        [SerializeField] private TextMeshProUGUI leaderNameText;
        [SerializeField] private RectTransform memberListPane;
        [SerializeField] private AT_GuildMemberEntryOrg memberEntryProto;
        [SerializeField] private Button resetNameButton;
        [SerializeField] private Button resetMottoButton;
        [SerializeField] private AT_MainView view;
        [SerializeField] private ConfigUtil config;
        [SerializeField] private AT_Screen screen;
        [SerializeField] private AT_ContextActionDetailOrg contextActionDetail;

        private GuildInfo guild;
        [SerializeField] private List<AT_GuildMemberEntryOrg> members = new List<AT_GuildMemberEntryOrg>();

        public void Populate(GuildInfo guild)
        {
            this.guild = guild;
            this.gameObject.SetActive(true);
            this.screen.Activate();
            nameText.SetText(guild.name);
            internalIDText.SetText(guild.id);
            leaderNameText.SetText(guild.owner.name);

            // Member rows are built only while the list is empty, so a repopulate after a reset
            // keeps the rows from the first call, and OnClose empties the list so the next guild
            // gets new rows.
            if (members.Count < 1)
            {
                this.guild.members.ForEach(m =>
                {
                    var entry = Instantiate(memberEntryProto);
                    members.Add(entry);
                    entry.Populate(m.name);
                    entry.transform.SetParent(memberListPane);
                    entry.transform.localScale = Vector3.one;
                });
            }

            // The context panel only displays the motto here: its button label is empty and its
            // action does nothing.
            this.contextActionDetail.Populate(guild.motto, string.Empty, () => { });
        }

        public void OnClose()
        {
            this.screen.DeActivate();
            ClearDisplay();
            this.gameObject.SetActive(false);
        }

        public void OnResetName()
        {
            // The callback repopulates with the returned guild, which refreshes name, ID, leader
            // and motto, but not the member rows, because of the empty-list check in Populate.
            this.view.ResetGuildName(guild, response => { Populate(response); });
        }

        public void OnResetMotto()
        {
            this.view.ResetGuildMotto(guild, response => { Populate(response); });
        }

        private void ClearDisplay()
        {
            // Destroying every row and emptying the list lets the next Populate rebuild the member
            // rows.
            members.ForEach(m => Destroy(m.gameObject));
            members.Clear();
            this.contextActionDetail.Clear();
        }
    }
}
