/*
 * Builds the admin tool's dependency-injection context from 51 feature initializers, each adding
 * its own parts to one shared set of injection, mediation and command binders. The initializer
 * objects are created as field values, and Init places them in a queue. The queue's order, not the
 * field order, decides the order in which they are called. The three framework phases then replay
 * that queue from front to back: addCoreComponents fills it on first use and lets each initializer
 * add core components, mapBindings lets each add its bindings, and Launch lets each start. In
 * every phase the base class step runs before any initializer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.impl;
using strange.extensions.command.impl;
using strange.extensions.command.api;
using strange.extensions.injector.api;

using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle.tools.admin{
	public class AT_Context : MVCSContext {

		//======================================================================
		// INITIALIZERS
		//======================================================================
		protected CoreGameContextInitializer coreGameInitializer                                 = new CoreGameContextInitializer();
		/// <summary>
		/// C# runs these field initializers before the base constructor, so every initializer
		/// instance and the queue already exist even if the base constructor calls the overridden
		/// phase methods below. Each context instance gets its own set of initializers.
		/// </summary>
		protected ManageGuildPopupViewContextInitializer ManageGuildPopupViewInitializer         = new ManageGuildPopupViewContextInitializer();
		protected QuickPurchasePopupViewContextInitializer QuickPurchasePopupViewInitializer     = new QuickPurchasePopupViewContextInitializer();
		protected PlayerBannedPopupViewContextInitializer PlayerBannedPopupViewInitializer       = new PlayerBannedPopupViewContextInitializer();
		protected PlayerLevelUpPopupViewContextInitializer PlayerLevelUpPopupViewInitializer     = new PlayerLevelUpPopupViewContextInitializer();
		protected GuildViewPopupsContextInitializer GuildViewPopupsInitializer                   = new GuildViewPopupsContextInitializer();
		protected PvPViewPopupsContextInitializer PvPViewPopupsInitializer                       = new PvPViewPopupsContextInitializer();
		protected DebugPerformanceViewContextInitializer DebugPerformanceViewInitializer         = new DebugPerformanceViewContextInitializer();
		protected RewardRoomViewContextInitializer RewardRoomViewInitializer                     = new RewardRoomViewContextInitializer();
		protected ChatViewContextInitializer ChatViewInitializer                                 = new ChatViewContextInitializer();
		protected FtuePopupViewContextInitializer FtuePopupViewInitializer                       = new FtuePopupViewContextInitializer();
		protected EventsViewContextInitializer EventsViewInitializer                             = new EventsViewContextInitializer();
		protected StoreViewContextInitializer StoreViewInitializer                               = new StoreViewContextInitializer();
		protected TrainingViewContextInitializer TrainingViewInitializer                         = new TrainingViewContextInitializer();
		protected SquadSelectionViewContextInitializer SquadSelectionViewInitializer             = new SquadSelectionViewContextInitializer();
		protected SimulateMissionPopupViewContextInitializer SimulateMissionPopupViewInitializer = new SimulateMissionPopupViewContextInitializer();
		protected InventoryItemFindViewContextInitializer InventoryItemFindViewInitializer       = new InventoryItemFindViewContextInitializer();
		protected MissionRewardsPopupViewContextInitializer MissionRewardsPopupViewInitializer   = new MissionRewardsPopupViewContextInitializer();
		protected InventoryItemDetailsPopupViewContextInitializer InventoryItemDetailsPopupViewInitializer = new InventoryItemDetailsPopupViewContextInitializer();
		protected CardEquipmentLevelUpPopupViewContextInitializer CardEquipmentLevelUpPopupViewInitializer = new CardEquipmentLevelUpPopupViewContextInitializer();
		protected CardLevelUpPopupViewContextInitializer CardLevelUpPopupViewInitializer         = new CardLevelUpPopupViewContextInitializer();
		protected DailyRewardsPopupViewContextInitializer DailyRewardsPopupViewContextInitializer = new DailyRewardsPopupViewContextInitializer();
		protected SkillUpgradePopupViewContextInitializer SkillUpgradeViewInitializer            = new SkillUpgradePopupViewContextInitializer();
		protected CampaignViewContextInitializer MissionsViewInitializer                         = new CampaignViewContextInitializer();
		protected EquipmentDetailsViewContextInitializer EquipmentDetailsViewInitializer         = new EquipmentDetailsViewContextInitializer();
		protected DebugCommandsViewContextInitializer DebugCommandsViewInitializer               = new DebugCommandsViewContextInitializer();
		protected CharacterRenderViewContextInitializer CharacterRenderViewInitializer           = new CharacterRenderViewContextInitializer();
		protected ConnectionErrorViewContextInitializer ConnectionErrorViewInitializer           = new ConnectionErrorViewContextInitializer();
		protected LogMessageViewContextInitializer LogMessageViewInitializer                     = new LogMessageViewContextInitializer();
		protected BattleStageViewContextInitializer BattleStageViewInitializer                   = new BattleStageViewContextInitializer();
		protected PlayerDetailsPopupViewContextInitializer PlayerDetailsPopupViewInitializer     = new PlayerDetailsPopupViewContextInitializer();
		protected GuildDetailsPopupViewContextInitializer GuildDetailsPopupViewInitializer       = new GuildDetailsPopupViewContextInitializer();
		protected SettingsPopupViewContextInitializer settingsPopupViewContextInitializer        = new SettingsPopupViewContextInitializer();
		protected TermsOfServicePopupViewContextInitializer termsOfServicePopupViewContextInitializer = new TermsOfServicePopupViewContextInitializer();
		protected GuildViewContextInitializer GuildViewInitializer                               = new GuildViewContextInitializer();
		protected CollectionViewContextInitializer CollectionViewInitializer                     = new CollectionViewContextInitializer();
		protected PvPViewContextInitializer PvPViewInitializer                                   = new PvPViewContextInitializer();
		protected PvP3DViewContextInitializer PvP3DViewInitializer                               = new PvP3DViewContextInitializer();
		protected InboxViewContextInitializer inboxViewInitializer                               = new InboxViewContextInitializer();
		protected QuestsViewContextInitializer questsViewInitializer                             = new QuestsViewContextInitializer();
		protected CardDetailsViewContextInitializer cardDetailsViewContextInitializer            = new CardDetailsViewContextInitializer();
		protected MainMenuViewContextInitializer mainMenuViewInitializer                         = new MainMenuViewContextInitializer();
		protected MonocleCoreContextInitializer monocleCoreInitializer                           = new MonocleCoreContextInitializer();
		protected PopupManagerViewContextInitializer popupManagerViewInitializer                 = new PopupManagerViewContextInitializer();
		protected HUDViewContextInitializer hudViewInitializer                                   = new HUDViewContextInitializer();
		protected GameUIManagerContextInitializer gameUIManagerContextInitializer                = new GameUIManagerContextInitializer();
		protected NotificationsContextInitializer notificationsContextInitializer                = new NotificationsContextInitializer();
		/// <summary>
		/// Declared near the end but enqueued first by Init, so its addCoreComponents, mapBindings
		/// and Launch steps run before those of every other initializer.
		/// </summary>
		protected AT_ConfigContextInitializer adminToolConfigContextInitializer                  = new AT_ConfigContextInitializer();
		protected ServersContextInitializer serversContextInitializer                            = new ServersContextInitializer();
		protected NativePlatformAuthContextInitializer nativePlatformAuthContextInitializer      = new NativePlatformAuthContextInitializer();
		/// <summary>
		/// Enqueued last, so the admin tool's own bindings, including its StartSignal command, are
		/// mapped after those of all the other initializers.
		/// </summary>
		protected AT_ContextInitializer adminToolContextInitializer                              = new AT_ContextInitializer();
		/// <summary>
		/// Holds the phase order. The phase methods only enumerate it with foreach and never
		/// dequeue, so all three phases visit the same 51 entries in the same order.
		/// </summary>
		protected Queue<IContextInitializer>  initializers                                       = new Queue<IContextInitializer>();



		//======================================================================
		// INITIALIZE
		//======================================================================
		public AT_Context(MonoBehaviour contextView) : base(contextView) {
		}

		/// <summary>
		/// Fills the queue with all 51 initializers, each exactly once. The call order of every
		/// phase is this enqueue order, which differs from the field order above. Because the
		/// method is virtual, an override can enqueue a different set or order, and an override
		/// that calls base.Init appends this list.
		/// </summary>
		protected virtual void Init() {
			// First in line, so in each phase the config initializer's step has finished before
			// the core game initializer or any view initializer runs.
			initializers.Enqueue( adminToolConfigContextInitializer );
			initializers.Enqueue( coreGameInitializer );
			initializers.Enqueue( ManageGuildPopupViewInitializer );
			initializers.Enqueue( QuickPurchasePopupViewInitializer );
			initializers.Enqueue( PlayerBannedPopupViewInitializer );
			initializers.Enqueue( PlayerLevelUpPopupViewInitializer );
			initializers.Enqueue( GuildViewPopupsInitializer );
			initializers.Enqueue( PvPViewPopupsInitializer );
			initializers.Enqueue( DebugPerformanceViewInitializer );
			initializers.Enqueue( RewardRoomViewInitializer );
			initializers.Enqueue( ChatViewInitializer );
			initializers.Enqueue( FtuePopupViewInitializer );
			initializers.Enqueue( EventsViewInitializer );
			initializers.Enqueue( StoreViewInitializer );
			initializers.Enqueue( TrainingViewInitializer );
			initializers.Enqueue( SquadSelectionViewInitializer );
			initializers.Enqueue( SimulateMissionPopupViewInitializer );
			initializers.Enqueue( InventoryItemFindViewInitializer );
			initializers.Enqueue( MissionRewardsPopupViewInitializer );
			initializers.Enqueue( InventoryItemDetailsPopupViewInitializer );
			initializers.Enqueue( CardEquipmentLevelUpPopupViewInitializer );
			initializers.Enqueue( CardLevelUpPopupViewInitializer );
			initializers.Enqueue( DailyRewardsPopupViewContextInitializer );
			initializers.Enqueue( SkillUpgradeViewInitializer );
			initializers.Enqueue( MissionsViewInitializer );
			initializers.Enqueue( EquipmentDetailsViewInitializer );
			initializers.Enqueue( DebugCommandsViewInitializer );
			initializers.Enqueue( CharacterRenderViewInitializer );
			initializers.Enqueue( ConnectionErrorViewInitializer );
			initializers.Enqueue( LogMessageViewInitializer );
			initializers.Enqueue( BattleStageViewInitializer );
			initializers.Enqueue( PlayerDetailsPopupViewInitializer );
			initializers.Enqueue( GuildDetailsPopupViewInitializer );
			initializers.Enqueue( settingsPopupViewContextInitializer );
			initializers.Enqueue( termsOfServicePopupViewContextInitializer );
			initializers.Enqueue( GuildViewInitializer );
			initializers.Enqueue( CollectionViewInitializer );
			initializers.Enqueue( PvPViewInitializer );
			initializers.Enqueue( PvP3DViewInitializer );
			initializers.Enqueue( cardDetailsViewContextInitializer );
			initializers.Enqueue( notificationsContextInitializer );
			initializers.Enqueue( serversContextInitializer );
			initializers.Enqueue( mainMenuViewInitializer );
			initializers.Enqueue( questsViewInitializer );
			initializers.Enqueue( inboxViewInitializer );
			// The monocle core, popup manager, HUD and UI manager initializers come after all the
			// view initializers, so in each phase they run after the views' steps.
			initializers.Enqueue( monocleCoreInitializer );
			initializers.Enqueue( popupManagerViewInitializer );
			initializers.Enqueue( hudViewInitializer );
			initializers.Enqueue( gameUIManagerContextInitializer );
			initializers.Enqueue( nativePlatformAuthContextInitializer );
			// Last entry; a new initializer appended after it would run after the admin tool's
			// initializer in every phase.
			initializers.Enqueue( adminToolContextInitializer );
		}

		/// <summary>
		/// First framework phase. The queue is filled here rather than in the constructor body,
		/// because a constructor body runs only after the base constructor has finished, and the
		/// queue must be ready whenever this phase runs.
		/// </summary>
		protected override void addCoreComponents() {
			// The base step comes first, so the framework's own core components are in place
			// before any initializer adds its own.
			base.addCoreComponents();
			// Only an empty queue triggers Init, so calling this method again does not enqueue all
			// 51 initializers a second time.
			if (initializers.Count == 0) {
				Init();
			}
			// Every initializer gets the same three binders, so everything they add ends up in one
			// shared context.
			foreach (IContextInitializer iContextInitializer in initializers) {
				iContextInitializer.addCoreComponents(injectionBinder, mediationBinder, commandBinder);
			}
		}

		/// <summary>
		/// Second phase: the base bindings come first, then each initializer's mapBindings in queue
		/// order. It relies on addCoreComponents having filled the queue; with an empty queue, only
		/// the base bindings are mapped.
		/// </summary>
		protected override void mapBindings() {
			base.mapBindings();
			foreach (IContextInitializer iContextInitializer in initializers)
			{
				iContextInitializer.mapBindings(injectionBinder, mediationBinder, commandBinder);
			}
		}

		/// <summary>
		/// Last phase, public so it can be started from outside the context. The base launch runs
		/// before any initializer's Launch, again in queue order, ending with the admin tool
		/// initializer, whose Launch does nothing.
		/// </summary>
		public override void Launch() {
			base.Launch();
			// Same three binders as in the earlier phases, so an initializer can use at launch
			// what it bound in mapBindings.
			foreach (IContextInitializer iContextInitializer in initializers)
			{
				iContextInitializer.Launch(injectionBinder, mediationBinder, commandBinder);
			}
		}
	}
}
