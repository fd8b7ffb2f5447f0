/*
 * Export screen. Both export buttons dispatch the export signal with OnExportSuccess as the
 * callback and differ only in whether loot tables are included. A successful export, or the
 * reimport button, dispatches setupSignal.
 */
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_ExportView : View
    {
		[Inject]
		public CT_ExportCampaignJsonSignal<CT_ExportCampaignJsonParams> exportCampaignJsonSignal { get; set; }
		[Inject]
		public SetupSignal setupSignal { get; set; }

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Exports campaign JSON without loot tables.
		/// </summary>
		public void OnExportButton()
		{
            CT_ExportCampaignJsonParams existingParams = new CT_ExportCampaignJsonParams();
            existingParams.callback = this.OnExportSuccess;
            existingParams.exportLootTables = false;
            this.exportCampaignJsonSignal.Dispatch(existingParams);
		}

        public void OnExportWithLootTableButton()
        {
            CT_ExportCampaignJsonParams existingParams = new CT_ExportCampaignJsonParams();
            existingParams.callback = this.OnExportSuccess;
            existingParams.exportLootTables = true;
            this.exportCampaignJsonSignal.Dispatch(existingParams);
        }

		/// <summary>
		/// Invoked through the params callback once the export finishes, re-running setup on the
		/// result.
		/// </summary>
		public void OnExportSuccess()
		{
            Debug.Log("OnExportSuccess");

			this.setupSignal.Dispatch();
		}

		public void OnReimportButton()
		{
			this.setupSignal.Dispatch();
		}
    }
}
