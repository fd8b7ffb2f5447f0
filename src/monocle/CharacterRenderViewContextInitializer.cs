/*
 * Registers the character render view and the five signals that drive it. Show takes a params
 * object, rotate a float, tap a bool, headshots takes no argument, and stat display on equip takes
 * a list of stat boosts. Every signal is a cross-context singleton, so dispatchers in other
 * contexts reach this view's mediator. The signal classes below only give each signal its own
 * type. Without them, two signals with the same payload type would share one injection binding.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	public class CharacterRenderViewContextInitializer : jalvabex.prirovex.sharedcomponents.core.IContextInitializer
	{
		public CharacterRenderViewContextInitializer()
		{
		}

		public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder) 
		{

		}

		public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			mediationBinder.Bind<CharacterRenderView>().To<CharacterRenderViewMediator>();
			// Each signal's payload type has to match the view method the mediator attaches to it.
			injectionBinder.Bind<ShowCharacterRenderViewSignal<CharacterRenderViewParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<RotateCharacterRenderViewSignal<float>>().ToSingleton().CrossContext();
			injectionBinder.Bind<TapCharacterRenderViewSignal<bool>>().ToSingleton().CrossContext();
			injectionBinder.Bind<TakeCharacterHeadshotsSignal>().ToSingleton().CrossContext();
			// The list type argument is part of the bound type, so injection points must request
			// exactly ShowStatsOnEquipSignal<List<StatBoostDefinition>>.
			injectionBinder.Bind<ShowStatsOnEquipSignal<List<StatBoostDefinition>>>().ToSingleton().CrossContext();
		}

		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
		}
	}

	public class RotateCharacterRenderViewSignal<T> : strange.extensions.signal.impl.Signal<T>
	{
		public RotateCharacterRenderViewSignal()
		{
		}
	}

	public class ShowCharacterRenderViewSignal<T> : strange.extensions.signal.impl.Signal<T>
	{
		public ShowCharacterRenderViewSignal()
		{
		}
	}

	public class ShowStatsOnEquipSignal<T> : strange.extensions.signal.impl.Signal<T>
	{
		public ShowStatsOnEquipSignal()
		{
		}
	}

	/// <summary>
	/// This one derives from the non-generic Signal and is dispatched with no arguments.
	/// </summary>
	public class TakeCharacterHeadshotsSignal : strange.extensions.signal.impl.Signal
	{
		public TakeCharacterHeadshotsSignal()
		{
		}
	}

	public class TapCharacterRenderViewSignal<T> : strange.extensions.signal.impl.Signal<T>
	{
		public TapCharacterRenderViewSignal()
		{
		}
	}
}
