/*
 * Registers the quests view with the Strange injection framework. QuestsView is mediated by
 * QuestsViewMediator, the show signal and the display-mode query signal are bound as cross-context
 * singletons, and the claim signal is bound to ClaimQuestCommand.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.framework.api;
using System;

namespace jalvabex.prirovex.monocle
{
	public class QuestsViewContextInitializer : IContextInitializer
	{
		public QuestsViewContextInitializer() { }

		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
            mediationBinder.Bind<QuestsView>().To<QuestsViewMediator>();

            // CrossContext makes every context share this single signal instance.
            injectionBinder.Bind<ShowQuestsViewSignal<NoParams>>().ToSingleton().CrossContext();
            injectionBinder.Bind<GetQuestsViewModeSignalSignal<Action<QuestsView.QuestDisplayMode> >>().ToSingleton().CrossContext();
            // Each dispatch of this signal, such as the one from the quest row's claim button,
            // runs a new ClaimQuestCommand with the dispatched params.
            commandBinder.Bind<ClaimQuestCommandSignal<ClaimQuestCommandParams>>().To<ClaimQuestCommand>();
        }

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
