/*
 * Builds the game's dependency-injection context by handing the work to a fixed list of feature
 * initializers. Init queues all 54 initializers in the order they must run. addCoreComponents
 * first fills the queue if it is still empty. Then addCoreComponents, mapBindings and Launch each
 * call the base MVCSContext step first and the same step on every initializer after it, passing
 * each one the context's injection, mediation and command binders. The queue is only enumerated
 * and never dequeued, so all three phases visit the initializers in the same order.
 */
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{  
  //________________________________________________________________________________________________
  public class GameContext : MVCSContext
  {
    // Injectable Initializers.
    protected CoreGameContextInitializer coreGameInitializer = new CoreGameContextInitializer();
    /// <summary>
    /// Each initializer is created once along with the context. C# runs field initializers before
    /// the base constructor, so these objects and the queue below already exist if that constructor
    /// calls the overridden methods of this class. The order of these fields does not set the run
    /// order; only the queue built in Init does, and it puts localConfig first and quests before
    /// inbox.
    /// </summary>
    protected CardInfoViewContextInitializer CardInfoViewInitializer = new CardInfoViewContextInitializer();
    protected BackgroundViewContextInitializer BackgroundViewInitializer = new BackgroundViewContextInitializer();
    protected Campaign3DViewContextInitializer Campaign3DViewInitializer = new Campaign3DViewContextInitializer();
    protected CampaignMissionSelectViewContextInitializer CampaignMissionSelectViewInitializer  = new CampaignMissionSelectViewContextInitializer();
    protected ManageGuildPopupViewContextInitializer ManageGuildPopupViewInitializer = new ManageGuildPopupViewContextInitializer();
    protected QuickPurchasePopupViewContextInitializer QuickPurchasePopupViewInitializer = new QuickPurchasePopupViewContextInitializer();
    protected PlayerBannedPopupViewContextInitializer PlayerBannedPopupViewInitializer = new PlayerBannedPopupViewContextInitializer();
    protected PlayerLevelUpPopupViewContextInitializer PlayerLevelUpPopupViewInitializer = new PlayerLevelUpPopupViewContextInitializer();
    protected GuildViewPopupsContextInitializer GuildViewPopupsInitializer = new GuildViewPopupsContextInitializer();
    protected PvPViewPopupsContextInitializer PvPViewPopupsInitializer = new PvPViewPopupsContextInitializer();
    protected DebugPerformanceViewContextInitializer DebugPerformanceViewInitializer = new DebugPerformanceViewContextInitializer();
    protected RewardRoomViewContextInitializer RewardRoomViewInitializer = new RewardRoomViewContextInitializer();
    protected ChatViewContextInitializer ChatViewInitializer = new ChatViewContextInitializer();
    protected FtuePopupViewContextInitializer FtuePopupViewInitializer = new FtuePopupViewContextInitializer();
    protected EventsViewContextInitializer EventsViewInitializer = new EventsViewContextInitializer();
    protected StoreViewContextInitializer StoreViewInitializer = new StoreViewContextInitializer();
    protected TrainingViewContextInitializer TrainingViewInitializer = new TrainingViewContextInitializer();
    protected SquadSelectionViewContextInitializer SquadSelectionViewInitializer = new SquadSelectionViewContextInitializer();
    protected SimulateMissionPopupViewContextInitializer SimulateMissionPopupViewInitializer = new SimulateMissionPopupViewContextInitializer();
    protected InventoryItemFindViewContextInitializer InventoryItemFindViewInitializer = new InventoryItemFindViewContextInitializer();
    protected MissionRewardsPopupViewContextInitializer MissionRewardsPopupViewInitializer = new MissionRewardsPopupViewContextInitializer();
    protected InventoryItemDetailsPopupViewContextInitializer InventoryItemDetailsPopupViewInitializer = new InventoryItemDetailsPopupViewContextInitializer();
    protected CardEquipmentLevelUpPopupViewContextInitializer CardEquipmentLevelUpPopupViewInitializer = new CardEquipmentLevelUpPopupViewContextInitializer();
    protected CardLevelUpPopupViewContextInitializer CardLevelUpPopupViewInitializer = new CardLevelUpPopupViewContextInitializer();
    /// <summary>
    /// This field has the same name as its type, which C# allows, and inside this class the name
    /// means the field wherever it is used as a value.
    /// </summary>
    protected DailyRewardsPopupViewContextInitializer DailyRewardsPopupViewContextInitializer = new DailyRewardsPopupViewContextInitializer();
    protected SkillUpgradePopupViewContextInitializer SkillUpgradeViewInitializer = new SkillUpgradePopupViewContextInitializer();
    protected CampaignViewContextInitializer MissionsViewInitializer = new CampaignViewContextInitializer();
    protected EquipmentDetailsViewContextInitializer EquipmentDetailsViewInitializer = new EquipmentDetailsViewContextInitializer();
    protected DebugCommandsViewContextInitializer DebugCommandsViewInitializer = new DebugCommandsViewContextInitializer();
    protected CharacterRenderViewContextInitializer CharacterRenderViewInitializer = new CharacterRenderViewContextInitializer();
    protected ConnectionErrorViewContextInitializer ConnectionErrorViewInitializer = new ConnectionErrorViewContextInitializer();
    protected LogMessageViewContextInitializer LogMessageViewInitializer = new LogMessageViewContextInitializer();
    protected BattleStageViewContextInitializer BattleStageViewInitializer = new BattleStageViewContextInitializer();
    protected PlayerDetailsPopupViewContextInitializer PlayerDetailsPopupViewInitializer = new PlayerDetailsPopupViewContextInitializer();
    protected GuildDetailsPopupViewContextInitializer GuildDetailsPopupViewInitializer = new GuildDetailsPopupViewContextInitializer();
    protected SettingsPopupViewContextInitializer settingsPopupViewContextInitializer = new SettingsPopupViewContextInitializer();
    protected TermsOfServicePopupViewContextInitializer termsOfServicePopupViewContextInitializer = new TermsOfServicePopupViewContextInitializer();
    protected GuildViewContextInitializer GuildViewInitializer = new GuildViewContextInitializer();
    protected CollectionViewContextInitializer CollectionViewInitializer = new CollectionViewContextInitializer();
    protected PvPViewContextInitializer PvPViewInitializer = new PvPViewContextInitializer();
    protected PvP3DViewContextInitializer PvP3DViewInitializer = new PvP3DViewContextInitializer();
    protected InboxViewContextInitializer inboxViewInitializer = new InboxViewContextInitializer();
    protected QuestsViewContextInitializer questsViewInitializer = new QuestsViewContextInitializer();
    protected CardDetailsViewContextInitializer cardDetailsViewContextInitializer = new CardDetailsViewContextInitializer();
    protected MainMenuViewContextInitializer mainMenuViewInitializer  = new MainMenuViewContextInitializer();
    protected MonocleCoreContextInitializer monocleCoreInitializer = new MonocleCoreContextInitializer();
    protected PopupManagerViewContextInitializer popupManagerViewInitializer = new PopupManagerViewContextInitializer();
    protected HUDViewContextInitializer hudViewInitializer = new HUDViewContextInitializer();
    protected GameUIManagerContextInitializer gameUIManagerContextInitializer = new GameUIManagerContextInitializer();
    protected NotificationsContextInitializer notificationsContextInitializer = new NotificationsContextInitializer();
    protected LocalConfigContextInitializer localConfigContextInitializer = new LocalConfigContextInitializer();
    protected ServersContextInitializer serversContextInitializer = new ServersContextInitializer();
    protected NativePlatformAuthContextInitializer nativePlatformAuthContextInitializer = new NativePlatformAuthContextInitializer();

    /// <summary>
    /// Holds the initializers in run order. foreach over a Queue walks from the first item enqueued
    /// to the last without removing any, so the queue keeps all its entries across the three
    /// phases.
    /// </summary>
    protected Queue<IContextInitializer> initializers = new Queue<IContextInitializer>();


    //______________________________________________
    public GameContext(MonoBehaviour contextView) : base(contextView)
    {
    }

    //______________________________________________
    protected virtual void Init()
    {
      // This order of adding binders is important.

      initializers.Enqueue(localConfigContextInitializer);
      // Core game components come right after local config, so they run second in every phase.
      initializers.Enqueue(coreGameInitializer);
      initializers.Enqueue(CardInfoViewInitializer);
      initializers.Enqueue(BackgroundViewInitializer);
      initializers.Enqueue(Campaign3DViewInitializer);
      initializers.Enqueue(CampaignMissionSelectViewInitializer);
      initializers.Enqueue(ManageGuildPopupViewInitializer);
      initializers.Enqueue(QuickPurchasePopupViewInitializer);
      initializers.Enqueue(PlayerBannedPopupViewInitializer);
      initializers.Enqueue(PlayerLevelUpPopupViewInitializer);
      initializers.Enqueue(GuildViewPopupsInitializer);
      initializers.Enqueue(PvPViewPopupsInitializer);
      initializers.Enqueue(DebugPerformanceViewInitializer);
      initializers.Enqueue(RewardRoomViewInitializer);
      initializers.Enqueue(ChatViewInitializer);
      // The tutorial popup initializer runs after Chat and before Events in every phase.
      initializers.Enqueue(FtuePopupViewInitializer);
      initializers.Enqueue(EventsViewInitializer);
      initializers.Enqueue(StoreViewInitializer);
      initializers.Enqueue(TrainingViewInitializer);
      initializers.Enqueue(SquadSelectionViewInitializer);
      initializers.Enqueue(SimulateMissionPopupViewInitializer);
      initializers.Enqueue(InventoryItemFindViewInitializer);
      initializers.Enqueue(MissionRewardsPopupViewInitializer);
      initializers.Enqueue(InventoryItemDetailsPopupViewInitializer);
      initializers.Enqueue(CardEquipmentLevelUpPopupViewInitializer);
      initializers.Enqueue(CardLevelUpPopupViewInitializer);
      initializers.Enqueue(DailyRewardsPopupViewContextInitializer);
      initializers.Enqueue(SkillUpgradeViewInitializer);
      initializers.Enqueue(MissionsViewInitializer);
      initializers.Enqueue(EquipmentDetailsViewInitializer);
      initializers.Enqueue(DebugCommandsViewInitializer);
      initializers.Enqueue(CharacterRenderViewInitializer);
      initializers.Enqueue(ConnectionErrorViewInitializer);
      initializers.Enqueue(LogMessageViewInitializer);
      initializers.Enqueue(BattleStageViewInitializer);
      initializers.Enqueue(PlayerDetailsPopupViewInitializer);
      initializers.Enqueue(GuildDetailsPopupViewInitializer);
      initializers.Enqueue(settingsPopupViewContextInitializer);
      initializers.Enqueue(termsOfServicePopupViewContextInitializer);
      initializers.Enqueue(GuildViewInitializer);
      initializers.Enqueue(CollectionViewInitializer);
      initializers.Enqueue(PvPViewInitializer);
      initializers.Enqueue(PvP3DViewInitializer);
      initializers.Enqueue(cardDetailsViewContextInitializer);
      // Notifications and servers come before the main menu, quests and inbox initializers in
      // every phase.
      initializers.Enqueue(notificationsContextInitializer);
      initializers.Enqueue(serversContextInitializer);
      initializers.Enqueue(mainMenuViewInitializer);
      initializers.Enqueue(questsViewInitializer);
      initializers.Enqueue(inboxViewInitializer);
      // monocleCore comes after the screen initializers and before the popup manager, HUD and UI
      // manager initializers.
      initializers.Enqueue(monocleCoreInitializer);
      initializers.Enqueue(popupManagerViewInitializer);
      initializers.Enqueue(hudViewInitializer);
      initializers.Enqueue(gameUIManagerContextInitializer);
      // Native platform auth is enqueued last, so in each phase it runs after all the other
      // initializers.
      initializers.Enqueue(nativePlatformAuthContextInitializer);
    }

    //______________________________________________
    protected override void addCoreComponents()
    {
      // The base MVCSContext adds its own components before any initializer adds theirs.
      base.addCoreComponents();

      // Init runs only when the queue is empty, so a second call finds 54 entries and adds no
      // duplicates. A subclass override of Init that enqueues nothing leaves every loop below
      // empty.
      if (initializers.Count == 0)
      {
        Init();
      }

      // Every initializer writes into the same three binders, so bindings added earlier in the
      // queue are already present when later initializers run.
      foreach (IContextInitializer contextInitializer in initializers)
      {
        contextInitializer.addCoreComponents(injectionBinder, mediationBinder, commandBinder);
      }
    }

    /// <summary>
    /// Unlike addCoreComponents, this method does not call Init, so it relies on addCoreComponents
    /// having filled the queue. On an empty queue only the base bindings are mapped.
    /// </summary>
    protected override void mapBindings()
    {
      // Base bindings are mapped before any initializer's bindings.
      base.mapBindings();

      foreach (IContextInitializer contextInitializer in initializers)
      {
        contextInitializer.mapBindings(injectionBinder, mediationBinder, commandBinder);
      }
    }

    public override void Launch()
    {
      // The base launch runs first, and then each initializer launches in queue order.
      base.Launch();

      // Launch order matches the mapping order, because both loops walk the same unchanged queue.
      foreach (IContextInitializer contextInitializer in initializers)
      {
        contextInitializer.Launch(injectionBinder, mediationBinder, commandBinder);
      }
    }
  }
}
