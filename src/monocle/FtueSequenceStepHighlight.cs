/*
 * A highlight step asset that tells the popup view which UI element to mark, with what mask shape,
 * where to put the speaker panel and what the speaker says, and it reports that it uses the popup
 * view.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  [CreateAssetMenu(menuName = "Ftue/FtueSubStepHighlight", fileName = "substepHighlight.asset")]
  public class FtueSequenceStepHighlight : FtueSequenceStep
  {
    public enum HighlightElements
    {
      /// <summary>
      /// None is pinned to 0 and the rest count up from 1, so BattleStageView_BasicAttack is 1 and
      /// MainMenuView_StoreButton is 3.
      /// </summary>
      None = 0,
      BattleStageView_BasicAttack,
      BattleStageView_SpecialAttack,
      MainMenuView_StoreButton,
      QuestsView_EpicButton,
      MainMenuView_CollectionButton,
      MainMenuView_GuildButton,
      MainMenuView_PvPButton,
      MainMenuView_EventsButton,
      MainMenuView_InboxButton,
      MainMenuView_ShipmentsButton,
      StoreView_FtuePack,
      QuestsView_GoCampaignButton,
      CampaignView_StartMissionButton,
      TrainView_AutoAssignButton,
      TrainView_TrainButton,
      CollectionView_HeroButton,
      CardDetailsView_TrainButton,
      SquadSelectionView_BattleButton,
      Hud_HomeButton,
      StoreView_BuyPackButton,
      CollectionView_AnyEquippableHeroButton,
      CardDetailsView_EquippableEquipmentButton,
      EquipmentDetailsView_CraftOrEquipButton,
      CollectionView_AnyUnlockableHeroButton,
      CardDetailsView_UnlockableUnlockButton,
      MainMenuView_CampaignButton,
      /// <summary>
      /// Removing this member would renumber every later element, as the note at the end of this
      /// enum warns.
      /// </summary>
      PvpView_InfoButton_DEPRECATED,
      QuestsView_ClaimButton,
      BattleStageView_TagButton,
      PvpView_NextValidCombatNode,
      PvpView_NextValidTerritoryOpponent,
      CampaignView_HardButton,
      GuildView_JoinGuildButton,
      MainMenuView_SpecialEventButton,
      PvpView_CollectButton,
      RewardRoomView_FinishedButton,

      // new elements go here, they cannot be inserted or they will change the values of the enums located after them
    }

    public enum MaskStyles
    {
      Circle,
      Rectangular
    }

    public FtueSpeaker speaker;
    public string speakerLocText;
    public Vector2 positionOffset;
    public HighlightElements highlightElement;
    public MaskStyles maskStyle;
    public RectTransform element;
    /// <summary>
    /// Defaults to LowerLeft, which is the same default the onboarding rules use.
    /// </summary>
    public FtueSequenceData.SpeakerPanelPositions speakerPosition = FtueSequenceData.SpeakerPanelPositions.LowerLeft;
    /// <summary>
    /// Defaults to three by three, and because a Vector2 holds floats, the sizes are not forced to
    /// be whole numbers.
    /// </summary>
    public Vector2 tileGridSize = new Vector2(3, 3);

    /// <summary>
    /// Starts as four zero vectors until it is set.
    /// </summary>
    public Vector3[] elementWorldCoord = new Vector3[4];

    //__________________________________________________________
    public override bool UsesFtuePopupView()
    {
      return true;
    }
  }
}
