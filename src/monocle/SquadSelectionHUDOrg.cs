/*
 * Shows the player's energy as a fill bar and a "current/max" label, and drives an optional
 * ally-point currency group. Populate stores the parameters and shows or hides the group, then
 * Update refreshes everything each frame, redrawing energy only when it changes.
 */
using System.Text;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle {
	public class SquadSelectionHUDOrg : MonoBehaviour, IViewOrganizer {

		[SerializeField]
		private Image playerEnergyFill;

		[SerializeField]
		private TMP_Text playerEnergyValueLabel;
		[SerializeField]
		private CurrencyGroupOrg allyGroup;

		protected StringBuilder energyAmountValue = new StringBuilder( 16 );

		protected SquadSelectionHUDOrgParams p;

		void Update() {
			UpdateValues();
		}

		public void Populate(IViewOrganizerParameter parameters ) {
			// A parameter object of any other type makes this cast throw InvalidCastException.
			p = (SquadSelectionHUDOrgParams)parameters;
			if(allyGroup != null){
				allyGroup.gameObject.SetActive(p.showAllyGroup);
			}
			UpdateValues();
		}

		/// <summary>
		/// Starts at -1 so the first update after Populate redraws unless energy is itself -1.
		/// </summary>
		private int prevEnergy = -1;
		protected void UpdateValues() {

			if ( p != null && p.playerService != null ) {
				int playerEnergy = p.playerService.GetEnergy();
				int maxPlayerEnergy = p.playerService.GetMaxEnergy();

				if(prevEnergy != playerEnergy){
					energyAmountValue.Clear();
					energyAmountValue.AppendFormat( "{0}/{1}", playerEnergy, maxPlayerEnergy );

					// For example, energy 30 of max 60 gives a fill of 0.5 and the label "30/60".
					playerEnergyFill.fillAmount = playerEnergy / (float)maxPlayerEnergy;
					playerEnergyValueLabel.text = energyAmountValue.ToString();

					prevEnergy = playerEnergy;
				}
			}

			// Runs on every call, outside the change check, building fresh parameters for the
			// group each time.
			UpdateCurrencyGroup(allyGroup, "AllyPoint", true);
		}

		protected void UpdateCurrencyGroup(CurrencyGroupOrg cg, string currencyId, bool showButton)
		{
			if(cg != null && this.p != null)
			{
				CurrencyGroupOrgParams cgop = new CurrencyGroupOrgParams();
				cgop.assetsMgtService = this.p.assetsMgtService;
				cgop.playerService = this.p.playerService;
				cgop.currencyId = currencyId;
				cgop.showBuyButton = showButton;

				cg.Populate(cgop);
			}
		}

	}
}
