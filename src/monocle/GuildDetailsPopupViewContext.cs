/*
 * Declares the signal that opens the guild details popup, plus an initializer that binds the popup
 * view to its mediator and registers that signal as a cross-context singleton. The mediator hides
 * the view on setup, initializes it on start, and forwards each dispatched string to the view's
 * populate-and-show method. A small member-row component fills the name, level and role labels for
 * one player.
 */
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.signal.impl;
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    public class ShowGuildDetailsPopupViewSignal<T> : Signal<T> {};
    /// <summary>
    /// addCoreComponents and Launch are empty, so only mapBindings registers anything.
    /// </summary>
    public class GuildDetailsPopupViewContextInitializer: IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            mediationBinder.Bind<GuildDetailsPopupView>().To<GuildDetailsPopupViewMediator>();
            // ToSingleton plus CrossContext makes every context inject the same signal instance,
            // so a dispatch from any context reaches this mediator's listener.
            injectionBinder.Bind<ShowGuildDetailsPopupViewSignal<string>>().ToSingleton().CrossContext();
        }

        public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }

    public class GuildDetailsMemberItemOrg : MonoBehaviour {

        [SerializeField] TMP_Text nameLabel;
        [SerializeField] TMP_Text levelLabel;
        [SerializeField] TMP_Text roleLabel;

        public void Populate( PlayerInfo player, string roleLocString )
        {
            // A null player leaves all three labels with whatever text they already had.
            if( player != null )
            {
                nameLabel.text = player.name;
                // The level number is passed as the single substitution argument to the localized
                // PvP level string.
                levelLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string>{player.level.ToString()});
                roleLabel.text = LocalizationManager.GetInstance().GetString( roleLocString );
            }
        }
    }

    public class GuildDetailsPopupViewMediator : EventMediator
    {
        [Inject]
        public GuildDetailsPopupView view {get;set;}

        [Inject]
        public SetupSignal setupSignal { get; set; }

        [Inject]
        public StartSignal readySignal { get; set; }

        [Inject]
        public ShowGuildDetailsPopupViewSignal<string> showViewSignal{get;set;}

        public override void OnRegister()
        {
            setupSignal.AddListener(OnSetupDetected);
            readySignal.AddListener(OnStartDetected);
            showViewSignal.AddListener( view.PopulateAndShow );
        }

        public override void OnRemove()
        {
            setupSignal.RemoveListener(OnSetupDetected);
            readySignal.RemoveListener(OnStartDetected);
            showViewSignal.RemoveListener( view.PopulateAndShow );
        }
       
        protected void OnSetupDetected()
        {
            // Both lifecycle handlers skip the call when no view is injected.
            if(view != null)
                view.Hide();
        }

        protected void OnStartDetected()
        {
            if(view != null)
                view.Init();
        }
    }
}
