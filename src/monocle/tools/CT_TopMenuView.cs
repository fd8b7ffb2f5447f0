/*
 * Top-level menu that switches between the edit, walk and export views. Each button shows one view
 * and hides the other two, so only one is visible at a time. Opening the menu selects the edit
 * view by default.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_TopMenuView : View
	{
        [SerializeField]
        private CT_EditCampaignView editCampaignView;
        [SerializeField]
        private CT_WalkCampaignView walkCampaignView;
        [SerializeField]
        private CT_ExportView exportView;

		public virtual void Init()
		{

		}

		public void Show(IViewParams viewParams)
		{
			this.gameObject.SetActive(true);

            // Opening the menu always starts on the edit view, whichever view was showing last.
            this.OnEditButton();
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

        public void Update()
        {
        }

        public void OnEditButton()
        {
            this.editCampaignView.Show();
			this.walkCampaignView.Hide();
			this.exportView.Hide();
        }

        public void OnWalkButton()
        {
            this.walkCampaignView.Show();
			this.editCampaignView.Hide();
			this.exportView.Hide();
        }

        public void OnExportButton()
        {
        	this.walkCampaignView.Hide();
			this.editCampaignView.Hide();
			this.exportView.Show();
        }
	}
}
