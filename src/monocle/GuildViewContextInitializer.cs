/*
 * Registers the guild feature with the StrangeIoC context. mapBindings ties GuildView to its
 * mediator, shares one ShowGuildViewSignal across contexts and one GuildStateChangedSignal within
 * this context, and maps each guild action signal to the command that carries it out.
 * addCoreComponents and Launch do nothing. Once bound, dispatching one of those signals creates
 * the matching command, injects the dispatched params object into it and runs Execute.
 */
namespace jalvabex.prirovex.monocle
{
	using strange.extensions.command.api;
	using strange.extensions.injector.api;
	using strange.extensions.mediation.api;
	using strange.extensions.signal.impl;
	using jalvabex.prirovex.sharedcomponents.core;
	using server.Requests;

	public class GuildViewContextInitializer : IContextInitializer
	{
		public GuildViewContextInitializer()
		{
		}

		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			// A GuildViewMediator is attached to each GuildView that registers with this context.
			mediationBinder.Bind<GuildView>().To<GuildViewMediator>();

			// CrossContext makes this singleton injectable from other contexts, so code outside
			// the guild feature can dispatch it, while GuildStateChangedSignal below stays local
			// to this context.
			injectionBinder.Bind<ShowGuildViewSignal<NoParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<GuildStateChangedSignal>().ToSingleton();

			// Commands
			commandBinder.Bind<DenyJoinRequestSignal<DenyJoinRequestParams>>().To<DenyJoinRequestCommand>();
			// Each command signal is generic over its params class, and the same params instance
			// that is dispatched is the one the command receives.
			commandBinder.Bind<ApproveJoinRequestSignal<ApproveJoinRequestParams>>().To<ApproveJoinRequestCommand>();
			commandBinder.Bind<InvitePlayerToGuildSignal<InvitePlayerToGuildParams>>().To<InvitePlayerToGuildCommand>();
			commandBinder.Bind<RequestInviteSignal<RequestInviteParams>>().To<RequestInviteCommand>();
			commandBinder.Bind<ModifyGuildSignal<ModifyGuildParams>>().To<ModifyGuildCommand>();
			commandBinder.Bind<RevokeGuildInviteSignal<RevokeGuildInviteParams>>().To<RevokeGuildInviteCommand>();
			commandBinder.Bind<AssignGuildOwnerSignal<AssignGuildOwnerParams>>().To<AssignGuildOwnerCommand>();
			commandBinder.Bind<DemoteGuildMemberSignal<DemoteGuildMemberParams>>().To<DemoteGuildMemberCommand>();
			commandBinder.Bind<PromoteGuildMemberSignal<PromoteGuildMemberParams>>().To<PromoteGuildMemberCommand>();
			commandBinder.Bind<KickGuildMemberSignal<KickGuildMemberParams>>().To<KickGuildMemberCommand>();
			commandBinder.Bind<LeaveGuildSignal<LeaveGuildParams>>().To<LeaveGuildCommand>();
			commandBinder.Bind<DisbandGuildSignal<DisbandGuildParams>>().To<DisbandGuildCommand>();
			commandBinder.Bind<JoinGuildSignal<JoinGuildParams>>().To<JoinGuildCommand>();
			commandBinder.Bind<CreateGuildSignal<CreateGuildParams>>().To<CreateGuildCommand>();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
