/*
 * Base ScriptableObject for tutorial sequence assets. It holds the shared enums that the sequence
 * subclasses and the steps use to place the speaker panel and to name the game events that start
 * or finish parts of a sequence.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [CreateAssetMenu(menuName = "Ftue/FtueSequenceData", fileName = "sequence.asset")]
  public class FtueSequenceData : ScriptableObject
  {
    /// <summary>
    /// Nine panel spots, listed row by row from top to bottom and from left to right within each
    /// row.
    /// </summary>
    public enum SpeakerPanelPositions
    {
      UpperLeft,
      UpperCenter,
      UpperRight,
      Left,
      Center,
      Right,
      LowerLeft,
      LowerCenter,
      LowerRight
    }

    //______________________________________________
    public enum TriggerNames
    {
      /// <summary>
      /// Automatic and Invalid are pinned to 0 and 1, and every later name counts up from 2, so
      /// StoreViewEntered is 6. Unity stores enum fields as these integers, so inserting a name
      /// would shift the meaning of every asset that uses a later one.
      /// </summary>
      Automatic = 0,
      Invalid = 1,
      AnyNavigationEvent,
      MainMenuEntered,
      CombatWaitingForPlayerInput,
      CombatRewardsShown,
      StoreViewEntered,
      StoreItemDetailsShown,
      StoreItemPurchased,
      EpicQuestsViewEntered,
      CampaignViewEntered,
      SquadSelectionViewEntered,
      CollectionViewEntered,
      CardDetailsViewEntered,
      TrainViewEntered,
      TrainViewAutoAssignButtonUsed,
      TrainViewCardTrained,
      PlayerCanEquip,
      PlayerAddedEquipmentToHero,
      PlayerLevelUpShown,
      EquipmentDetailsViewEntered_CanEquip,
      PlayerCanUnlockCard,
      PlayerUnlockedCard,
      CardDetailsViewEntered_CanEquip,
      EventViewEntered,
      GuildViewEnteredNoGuild,
      ShipmentsViewEntered,
      PvPViewEntered,
      PvPRequirementDialogShown,
      CardDetailsViewEntered_CanUnlock,
      PvPViewInfoShown,
      SettingsViewEntered,
      BattleStageViewEntered,
      PvPViewTerritoryShown,
      PvPViewEnteredDailyRewardsAvailable,
      PvPViewEnteredPlayerLostPosition,
      PvPViewEnteredPromotion,
      PlayerUnlockedHardMode,
      BorrowHeroViewEntered,
      CampaignHardModeEntered,
      Level12AndNoGuild,
      GuildViewEnteredInGuild,
      GuildViewExitedOrGuildJoined,
      DailyEventsEntered,
      SpecialEventsEntered,
      PlayerReachedLevel15,
      PlayerReachedLevel25AndSpecialEventActive,
      EventViewExited,
      PvPViewEnteredCurrencyAvailableToCollect,
      PvPViewCurrencyCollected,
      PlayerCanClaimQuest,
    }
  }

}
