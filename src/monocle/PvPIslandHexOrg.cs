/*
 * Drives one hex tile of the PvP island map. It shows the tile's reward, its difficulty colour,
 * walls toward its neighbours, the selection highlights and a details panel for the local player
 * or an opponent. Initialize stores the parameter object, from which every later method reads its
 * services and topology, so it must run first. Reset clears the highlight and attack state and
 * rebuilds the walls. SetPlayerInfo and SetAsPlayerHex fill the details panel, and OnHexSelected
 * passes the tile back to its owner's callback.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Holds the services and per-hex data given to PvPIslandHexOrg.Initialize. The tile keeps this
    /// reference and reads its services in later calls.
    /// </summary>
    public class PvPIslandHexOrgParams : IViewOrganizerParameter
    {
        public PlayerService playerService;
	    public IslandPvPRulesService islandPvpRulesService;
	    public CardDefinitionService cardDefinitionService;
	    public CardRulesService cardRulesService;
	    public EquipmentRulesService equipmentRulesService;
	    public bool isIslandEditorMode;
	    public int islandTier;
        public string usedTopologyID;
        public Color playerColor;
        public string territoryName;
        public string playerTerritoryName;
        public Sprite rewardSprite;
        public int rewardAmount;
        public Color selectedTargetColor;
        public IslandTerritoryDefinition hexDefinition;
        public HexAxialCoordinate axialCoordinates;
        public HexCubeCoordinate cubeCoordinates;
    }
    
    public class PvPIslandHexOrg : MonoBehaviour
    {
        [SerializeField]
        GameObject playerDetailsPanel;

        [SerializeField]
        Image selectableImage;

        [SerializeField]
        Image selectedImage;

        [SerializeField]
        Text selectableLabel;

        [SerializeField]
        Text playerNameLabel;

        [SerializeField]
        Text playerRatingLabel;

        [SerializeField]
        Text playerLevelLabel;

        [SerializeField]
        Text rewardLabel;

        [SerializeField]
        Image rewardImage;

        [SerializeField]
        Image hexBackgroundImage;

        [SerializeField]
        Image wallBottom;

        [SerializeField]
        Image wallBottomL;

        [SerializeField]
        Image wallBottomR;

        [SerializeField]
        Image wallTop;
        
        [SerializeField]
        Image wallTopL;
        
        [SerializeField]
        Image wallTopR;

        /// <summary>
        /// Assigned by SetPlayerInfo and holds the opponent whose details the panel shows.
        /// </summary>
        public PvpLeaderboardEntryInfo playerOnHex;
        PvPIslandHexOrgParams pvpIslandHexOrgParams;
        System.Action<PvPIslandHexOrg> hexSelectedCallback;
        public IslandTerritoryDefinition currentHexDefinition;
        /// <summary>
        /// Set true by AllowAttack; Reset and DeselectAsPlayerHex clear it.
        /// </summary>
        bool canBeAttacked;
        
        public HexAxialCoordinate axialCoordinates;

        public void Initialize(PvPIslandHexOrgParams pvpIslandHexOrgParamsIn, System.Action<PvPIslandHexOrg> hexSelectedCallbackIn)
        {
            selectableImage.gameObject.SetActive(false);
            pvpIslandHexOrgParams = pvpIslandHexOrgParamsIn;
            hexSelectedCallback = hexSelectedCallbackIn;

            // A reward of zero or less empties the label and hides the image, so a sprite is never
            // shown without a positive amount.
            if (pvpIslandHexOrgParams.rewardAmount > 0)
            {
                rewardLabel.text = pvpIslandHexOrgParams.rewardAmount.ToString();
            }
            else
            {
                rewardLabel.text = string.Empty;
            }

            if (pvpIslandHexOrgParams.rewardSprite != null && pvpIslandHexOrgParams.rewardAmount > 0)
            {
                rewardImage.sprite = pvpIslandHexOrgParams.rewardSprite;
                rewardImage.gameObject.SetActive(true);
            }
            else
            {
                rewardImage.gameObject.SetActive(false);
            }

            currentHexDefinition = pvpIslandHexOrgParams.hexDefinition;
            // A hex without a territory definition is coloured blue and gets no walls, because
            // Reset skips the wall checks when the definition is null.
            if(currentHexDefinition != null)
            {
                hexBackgroundImage.color = pvpIslandHexOrgParams.islandPvpRulesService.GetColorForTerritoryDifficulty(currentHexDefinition.difficulty);
            }
            else
            {
                hexBackgroundImage.color = Color.blue;
            }

            axialCoordinates = pvpIslandHexOrgParams.axialCoordinates;

            // Reset runs last because it reads currentHexDefinition and the stored parameters to
            // place the walls.
            Reset();
        }

        public void UpdateIslandTerritoryDefinition(IslandTerritoryDefinition itd)
        {
           
            currentHexDefinition = itd;
            // There is no null check here, unlike Initialize, so itd must not be null.
            hexBackgroundImage.color = pvpIslandHexOrgParams.islandPvpRulesService.GetColorForTerritoryDifficulty(currentHexDefinition.difficulty);

            // In editor mode the reward label is reused to show the territory name.
            if(pvpIslandHexOrgParams.isIslandEditorMode)
            {
                rewardLabel.text = currentHexDefinition.territoryName;
            }
            Reset();
        }

        public void Reset()
        {
            DeselectAsPlayerHex();
            DeselectAsSelectedTarget();
            canBeAttacked = false;
            selectableImage.gameObject.SetActive(false);

            wallBottom.gameObject.SetActive(false);
            wallBottomL.gameObject.SetActive(false);
            wallBottomR.gameObject.SetActive(false);
            wallTop.gameObject.SetActive(false);
            wallTopL.gameObject.SetActive(false);
            wallTopR.gameObject.SetActive(false);

            // Walls are placed only for a defined hex with difficulty above zero. For each of the
            // six directions, a wall shows when a neighbour exists there but its name is missing
            // from adjacentTerritories. Example: if the territory above is found but not listed as
            // adjacent, wallTop is shown. If there is no territory above, that lookup returns null
            // and no wall is drawn.
            if(currentHexDefinition != null && currentHexDefinition.difficulty > 0)
            {
                IslandTerritoryDefinition territoryUp = pvpIslandHexOrgParams.islandPvpRulesService.GetTerritoryUp(pvpIslandHexOrgParams.usedTopologyID, currentHexDefinition);
                if(territoryUp != null && !currentHexDefinition.adjacentTerritories.Contains(territoryUp.territoryName))
                {
                    wallTop.gameObject.SetActive(true);
                }
                IslandTerritoryDefinition territoryUpLeft = pvpIslandHexOrgParams.islandPvpRulesService.GetTerritoryUpLeft(pvpIslandHexOrgParams.usedTopologyID, currentHexDefinition);
                if(territoryUpLeft != null && !currentHexDefinition.adjacentTerritories.Contains(territoryUpLeft.territoryName))
                {
                    wallTopL.gameObject.SetActive(true);
                }
                IslandTerritoryDefinition territoryUpRight = pvpIslandHexOrgParams.islandPvpRulesService.GetTerritoryUpRight(pvpIslandHexOrgParams.usedTopologyID, currentHexDefinition);
                if(territoryUpRight != null && !currentHexDefinition.adjacentTerritories.Contains(territoryUpRight.territoryName))
                {
                    wallTopR.gameObject.SetActive(true);
                }
                IslandTerritoryDefinition territoryDown = pvpIslandHexOrgParams.islandPvpRulesService.GetTerritoryDown(pvpIslandHexOrgParams.usedTopologyID, currentHexDefinition);
                if(territoryDown != null && !currentHexDefinition.adjacentTerritories.Contains(territoryDown.territoryName))
                {
                    wallBottom.gameObject.SetActive(true);
                }
                IslandTerritoryDefinition territoryDownLeft = pvpIslandHexOrgParams.islandPvpRulesService.GetTerritoryDownLeft(pvpIslandHexOrgParams.usedTopologyID, currentHexDefinition);
                if(territoryDownLeft != null && !currentHexDefinition.adjacentTerritories.Contains(territoryDownLeft.territoryName))
                {
                    wallBottomL.gameObject.SetActive(true);
                }
                IslandTerritoryDefinition territoryDownRight = pvpIslandHexOrgParams.islandPvpRulesService.GetTerritoryDownRight(pvpIslandHexOrgParams.usedTopologyID, currentHexDefinition);
                if(territoryDownRight != null && !currentHexDefinition.adjacentTerritories.Contains(territoryDownRight.territoryName))
                {
                    wallBottomR.gameObject.SetActive(true);
                }
            }

        }

        //Player Hex Functions
        public void DeselectAsPlayerHex()
        {
            playerDetailsPanel.SetActive(false);
            canBeAttacked = false;
        }

        /// <summary>
        /// It returns early when the details panel is already active. AllowAttack and
        /// ShowPlayerDetailsPanel also activate the panel, so calling either of them first makes
        /// this method skip filling in the player's data.
        /// </summary>
        public void SetAsPlayerHex()
        {
            Debug.Log(currentHexDefinition.territoryName + ":" + name + ":Selected");
            if (playerDetailsPanel.activeSelf)
            {
                return;
            }
            // AllowAttack sets the label to the attackable text; the assignment at the end of this
            // method then replaces it with the player's name.
            AllowAttack();
            ShowPlayerDetailsPanel();

            PlayerInfo playerInfo = pvpIslandHexOrgParams.playerService.GetPlayerInfo();
            PopulatePlayerData(playerInfo, pvpIslandHexOrgParams.playerService.GetPvPRating());
            selectableLabel.text = playerInfo.name;
        }

        void PopulatePlayerData(PlayerInfo playerInfo, int rating)
        {
            playerNameLabel.text = playerInfo.name;
            // The rating is passed through FormatLargeNumber after the localized rating label. The
            // level string receives the player's level as its only argument.
            playerRatingLabel.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + ": " + MonocleGameConstants.FormatLargeNumber(rating);
            playerLevelLabel.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string>() { playerInfo.level.ToString() });
        }

        /// <summary>
        /// The rating is the sum of GetRatingWithEquipment over every opponent card. Each card is
        /// first rebuilt as a CardStateInfo from its definition, its level from XP and its
        /// equipment stat modifiers. For example, cards rated 100, 120 and 80 give 300, and an
        /// empty card list gives 0.
        /// </summary>
        public void SetPlayerInfo(PvpLeaderboardEntryInfo opponentInfo)
        {
            playerOnHex = opponentInfo;
            int rating = 0;
            for(int i = 0; i < opponentInfo.cards.Count; i++)
            {
                var cardState = opponentInfo.cards[i];
                var cardStateInfo = new CardStateInfo();
                var cardDef = pvpIslandHexOrgParams.cardDefinitionService.GetCardDefinition(cardState.cardID);
                // cardDef is used without a null check, so every card ID must have a definition.
                var equipmentStatMods = pvpIslandHexOrgParams.equipmentRulesService.GetStatModifersFromEquipment(cardState, cardDef.equipmentProgressionDefID);

                cardStateInfo.PopulateFromCardInfo(cardState, 
                                                        cardDef, 
                                                        pvpIslandHexOrgParams.cardRulesService.GetLevelForXP(cardState.xp),
                                                        equipmentStatMods,
                                                        string.Empty);
                rating += cardStateInfo.GetRatingWithEquipment();
            }
            
            PopulatePlayerData(playerOnHex.playerInfo, rating);
        }
        //Selected Target Functions
        public void DeselectAsSelectedTarget()
        {
            selectedImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// This changes only the selected image; it leaves the attack state and the details panel
        /// alone.
        /// </summary>
        public void SetAsSelectedTarget()
        {
            selectedImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Marks the hex attackable, shows the selectable image and the details panel, and sets the
        /// label to the localized attackable text.
        /// </summary>
        public void AllowAttack()
        {
            canBeAttacked = true;
            selectableImage.gameObject.SetActive(true);
            ShowPlayerDetailsPanel();
            selectableLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Attackable");
        }

        public void ShowPlayerDetailsPanel()
        {
            playerDetailsPanel.SetActive(true);
        }

        public bool CanBeAttacked()
        {
            return canBeAttacked;
        }

        public void OnHexSelected()
        {
            // The callback comes from Initialize, so this must not be called before the tile is
            // initialized.
            hexSelectedCallback(this);
        }
    }
}
