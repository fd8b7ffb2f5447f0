/*
 * Runs a set of modal popup panels under one root object, which acts as a scrim behind them. Each
 * Show method turns on the root and then turns on and fills one panel, and several of them also
 * close the server-sync panel. TryToHidePopupScrim keeps the root on while any panel is open and
 * turns it off otherwise. HideAllPopups closes everything. Update maps the Escape key to one
 * panel's dismiss action. Of the injected services, only the debug-log signal and the game
 * configuration are used here.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
    public class PopupManagerView : View
    {
        //
        // Serialize Fields

        [SerializeField] private PanelSimpleMessageOrg simpleMessagePopup = null;
        /// <summary>
        /// Every panel field is used without a null check, so each one must be assigned in the
        /// inspector.
        /// </summary>
        [SerializeField] private Panel1ChoiceOrganizer panel1Choice = null;
        [SerializeField] private Panel2ChoiceOrganizer panel2Choice = null;
        [SerializeField] private PanelTextInputOrg panelTextInputOrg = null;
        [SerializeField] private PanelFtueOrganizer panelFtue = null;
        [SerializeField] private PanelAccountConflictOrg panelAccountConflictOrg = null;
        [SerializeField] private SyncServerPanelOrg syncServerPanelOrg = null;
        [SerializeField] private NotificationsPanelOrg notificationsPanelOrg = null;

        //
        // Injects

        [Inject]
        public ShowDebugLogSignal showDebugLogSignal { get; set; }

        [Inject]
        public PlayerRulesService playerRulesService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public GameConfigurationService gameConfigurationService { get; set; }

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        //
        // Public methods

        public virtual void Init()
        {

        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Escape is checked in a fixed order, so if several panels are open only the first match
        /// reacts. The message, text input, FTUE, sync and notifications panels ignore Escape.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (panel1Choice.gameObject.activeSelf)
                {
                    panel1Choice.OnOkButton();
                }
                else if (panel2Choice.gameObject.activeSelf)
                {
                    panel2Choice.OnCancelOption();
                }
                else if (panelAccountConflictOrg.gameObject.activeSelf)
                {
                    panelAccountConflictOrg.OnCancelButton();
                }

            }
        }

        /// <summary>
        /// Always returns false; this view has no back-navigation handling.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            return false;
        }

        public void ShowSimpleMessagePopup(PanelSimpleMessageOrgParams panelData)
        {
            Show();
            simpleMessagePopup.gameObject.SetActive(true);
            simpleMessagePopup.Populate(panelData);
            // Hiding the sync panel after the message is shown lets the message take the sync
            // indicator's place while the root stays on.
            syncServerPanelOrg.Hide();
        }
        public void ShowPopup1(Panel1ChoiceInfo panelData)
        {
            Show();
            panel1Choice.gameObject.SetActive(true);
            panel1Choice.Populate(panelData);
            syncServerPanelOrg.Hide();
        }

        public void ShowPopup2(Panel2ChoiceInfo panelData)
        {
            Show();
            panel2Choice.gameObject.SetActive(true);
            panel2Choice.Populate(panelData);
            syncServerPanelOrg.Hide();
        }

        public void ShowPopupFtue(string viewName)
        {
            // Here the root is turned on only if the FTUE panel reports that it filled and showed
            // itself. On false the root keeps whatever state it had.
            if (panelFtue.PopulateAndShow(this, viewName))
            {
                Show();
            }
        }

        public void ShowAccountConflict(AccountConflictParams viewParams)
        {
            // The sync panel is left as it is here. The panel gets this view, so it can presumably
            // call back into the popup manager.
            Show();
            panelAccountConflictOrg.Show(this, viewParams);
        }

        public void ShowTextInputPopup(PanelTextInputParams panelData)
        {
            Show();
            // Like the account-conflict case, this leaves any visible sync panel open beside the
            // text input.
            panelTextInputOrg.gameObject.SetActive(true);
            panelTextInputOrg.Populate(panelData);
        }

        public void HideAllPopups()
        {
            // The root goes off first, then every panel. The FTUE and account-conflict panels are
            // turned off directly instead of through their own Hide.
            Hide();
            simpleMessagePopup.gameObject.SetActive(false);
            panel1Choice.gameObject.SetActive(false);
            panel2Choice.gameObject.SetActive(false);
            panelTextInputOrg.gameObject.SetActive(false);
            syncServerPanelOrg.Hide();
            notificationsPanelOrg.Hide();
            panelFtue.gameObject.SetActive(false);
            panelAccountConflictOrg.gameObject.SetActive(false);
        }

        public void ShowServerSyncPopup(bool show)
        {
            if (show)
            {
                // Passes the configuration's debug-panel flag to the sync panel.
                syncServerPanelOrg.Show(this, gameConfigurationService.IsDebugPanelEnabled());
            }
            else
            {
                syncServerPanelOrg.Hide();
            }

            // Re-checks the scrim after the toggle. For example, hiding sync with no other panel
            // open turns the root off, but a still-open choice popup keeps it on.
            TryToHidePopupScrim();
        }

        public void TryToHidePopupScrim()
        {
            // All eight panels count here, including the notifications panel, which Update
            // ignores.
            if (panel1Choice.gameObject.activeSelf || panel2Choice.gameObject.activeSelf
                || panelTextInputOrg.gameObject.activeSelf || syncServerPanelOrg.gameObject.activeSelf
                || panelFtue.gameObject.activeSelf || simpleMessagePopup.gameObject.activeSelf
                || panelAccountConflictOrg.gameObject.activeSelf || notificationsPanelOrg.gameObject.activeSelf)
            { 
                Show();
            }
            else
            {
                Hide();
            }
        }

        public void ShowNotificationsPopup(System.Action acceptCallback)
        {
            // Closes everything first, so the notifications panel is the only popup shown.
            HideAllPopups();
            Show();
            notificationsPanelOrg.Show(acceptCallback);
        }

        //
        // Callbacks

        public void OnDebugLogButton()
        {
            // Closes all popups before the debug log is requested, so none stays above it.
            HideAllPopups();
            showDebugLogSignal.Dispatch();
        }

        public void OnPlayerModelUpdated()
        {
           
        }
    }
}
