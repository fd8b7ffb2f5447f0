/*
 * Shows a guild management popup by activating its own game object and handing itself to the
 * serialized panel organizer, which receives this view as its context. Hiding only deactivates the
 * object, and the back navigation handler hides the popup and returns true.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.mediation.impl;
using UnityEngine;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class ManageGuildPopupView : View, IGameComponent<NoParams>, HideableGameComponent
	{
		[SerializeField]
		private ManageGuildPanelOrg manageGuildPanelOrg;

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
	    public GuildRulesService guildRulesService { get; set; }

		[Inject]
		public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

		[Inject]
		public ModifyGuildSignal<ModifyGuildParams> modifyGuildSignal { get; set; }

		protected override void Awake()
        {
            base.Awake();
        }
  
		private void Update()
		{
			
		}

		// Component Contract
		public virtual void Init()
        {

		}

		public void Show(NoParams viewParams)
		{
		    gameObject.SetActive(true);
            // The object is activated first, so the panel is shown inside an already active
            // hierarchy.
            manageGuildPanelOrg.Show(this);
		}

        public void Hide()
        {
            gameObject.SetActive(false);
        }

	    public bool OnNavBackButtonTriggered()
	    {
	        Hide();
            return true;
	    }

	    public void OnPlayerModelUpdated()
	    {
            
	    }
	}

}
