/*
 * Shows one element entry. Given a set definition id, it looks up that set, takes the set's first
 * tag, and uses the tag to fill a localized name and an icon; the title is a fixed localized
 * string. The parameter object supplies the services and a callback. OnShowDetails passes the
 * found set definition to that callback, but only once a Populate call has found one.
 */
using System;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class ElementItemOrgParams :IViewOrganizerParameter
    {
        public Action<SetDefinition> OnCTA;
        public string setDefinitionId;
        public SetRulesService setRulesService;
        public MonocleAssetsManagementService assetsMgtService;
    }

    public class ElementItemOrg : MonoBehaviour, IViewOrganizer
    {
        [SerializeField]
        private TMP_Text itemName;

        [SerializeField]
        private Image itemIcon;

        [SerializeField]
        private TMP_Text itemTitle;

        private ElementItemOrgParams p;
        public string tagId;
        private SetDefinition sd;

        public void Populate(IViewOrganizerParameter parameters)
        {
            p = (ElementItemOrgParams) parameters;

            // If the id is not among the set names, tagId keeps its previous value (null on a
            // fresh item), and the keys built below end in that value.
            var sets = p.setRulesService.GetSetNames();
            if (sets != null && sets.Contains(p.setDefinitionId))
            {
                var setName = sets[sets.IndexOf(p.setDefinitionId)];
                sd = p.setRulesService.GetSetDefinition(setName);
                if (sd != null && sd.tags!=null && sd.tags.Count > 0)
                {
                    // Only the first tag is used; for example, tag T yields the loc key
                    // "kLang_Tag.T" and the icon "icon_element_T".
                    tagId = sd.tags[0];
                }
            }

            if (itemName != null)
            {
                itemName.text = LocalizationManager.GetInstance().GetString("kLang_Tag." + tagId);
            }

            if (itemIcon != null)
            {
                itemIcon.sprite = p.assetsMgtService.GetIcon("icon_element_" + tagId);
            }

            if (itemTitle != null)
            {
                itemTitle.text = LocalizationManager.GetInstance().GetString("kLang_Tag.element");
            }
        }

        public void OnShowDetails()
        {
            // sd stays null until Populate finds the set, so a press before that does nothing.
            if (sd != null)
            {
                p.OnCTA(sd);
            }
        }
    }
}
