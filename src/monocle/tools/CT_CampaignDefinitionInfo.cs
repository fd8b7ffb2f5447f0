/*
 * Unity component that carries one CampaignDefinitionInfo in a public field, which
 * PopulateFromModel overwrites with the value it is given.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_CampaignDefinitionInfo : MonoBehaviour
    {

        public CampaignDefinitionInfo campaignDefinitionInfo;

        public CT_CampaignDefinitionInfo()
        {
        }

        public void PopulateFromModel(CampaignDefinitionInfo cdi)
        {
            campaignDefinitionInfo = cdi;
        }
    }
}
