/*
 * View that hosts the guild tier rewards panel and toggles it together with its own GameObject.
 * Show activates the object and hands itself to the panel, and Hide deactivates both. Its mediator
 * hides it on setup and calls Init on start.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
	public class GuildViewPopups : View
	{
		[Inject]
		public MonocleAssetsManagementService assetsMgtService { get; set; }

		[Inject]
		public GuildRulesService guildRulesService { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

		/// <summary>
		/// Assigned in the inspector; Show and Hide call it without a null check.
		/// </summary>
		[SerializeField]
		GuildTierRewardsPanelOrg guildTierRewardsPanelOrg;
		
		protected override void Awake()
		{
			base.Awake();
		}
		
		void Update()
		{
		}
		
		public virtual void Init()
		{
		}

		public void Show(GuildViewPopupsParams viewParams)
		{
			gameObject.SetActive(true);
            guildTierRewardsPanelOrg.Show(this);
		}

		public void Hide() 
		{
			gameObject.SetActive(false);
            guildTierRewardsPanelOrg.Hide();
		}

		/// <summary>
		/// Back navigation hides the view and always returns true.
		/// </summary>
		public bool OnNavBackButtonTriggered()
		{
			Hide();
			return true;
		}
	}
}
