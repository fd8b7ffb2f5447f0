/*
 * Tracks a party of up to five chosen characters, plus one optional borrowed hero, for a mission
 * screen and shows them on slot widgets. Callers must run Populate first, because every other
 * method reads the parameter object it stores. SelectParty and UnselectParty keep a five-entry
 * array, a count and the slot widgets in step, and ClearAll resets all three. Each widget is
 * filled through one cached parameter object. The panel refreshes its shared services, then sets
 * that slot's card, callback and leader flag.
 */
using System;
using jalvabex.prirovex.monocle.combat;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{

    /// <summary>
    /// Services, selection callbacks and the tag string that the panel copies into each slot's
    /// parameters. OnUsedCharacterSelected goes to the five regular slots and
    /// OnBorrowedHeroSelected to the borrowed one.
    /// </summary>
    public class SelectedPartyPanelOrgParams : jalvabex.prirovex.sharedcomponents.core.IViewOrganizerParameter
    {
        public MonocleAssetsManagementService assetsMgtService;
        public MissionDefinitionInfo currentMissionInfo;
        public CardDefinitionService cardDefinitionService;
        public CardRulesService cardRulesService;
        public EquipmentRulesService equipmentRulesService;
        public Action<CardStateInfo> OnUsedCharacterSelected;
        public Action<CardStateInfo> OnBorrowedHeroSelected;
        public ShowCardDetailsViewSignal<CardDetailsViewParams> showCardDetailsViewSignal;
        public CharcterScrollPanelOrg availableSelectionOrg;
        public string targetElementTag;
    }
    public class SelectedPartyPanelOrg : MonoBehaviour, jalvabex.prirovex.sharedcomponents.core.IViewOrganizer
    {
        [SerializeField]
        SelectedCardItemOrg[] partyOrganizers;

        [SerializeField]
        SelectedCardItemOrg borrowedHeroPartyOrganizer;

        /// <summary>
        /// Slot array where null marks an empty slot; index 0 is what GetTagCharacter returns. The
        /// loops here hard-code five entries.
        /// </summary>
        protected CardStateInfo[] selectedCardsList = new CardStateInfo[5];

        /// <summary>
        /// Count of filled slots. SelectParty raises it, UnselectParty lowers it only when the card
        /// is found, and ClearAll zeroes it.
        /// </summary>
        int _numAssignedChars;
        public int numAssignedChars
        {
            get
            {
                return _numAssignedChars;
            }
        }

        protected SelectedPartyPanelOrgParams p;

        SelectedCardItemOrgParams _selectedCardItemOrgParams;
        /// <summary>
        /// Returns one cached instance, so every slot widget receives the same object. Only the
        /// service fields are refreshed here; the card, callback, leader and tag fields keep
        /// whatever the last caller set, so each caller overwrites them before populating.
        /// </summary>
        public SelectedCardItemOrgParams GetSelectedCardItemOrgParams()
        {
            if(_selectedCardItemOrgParams == null)
            {
                _selectedCardItemOrgParams = new SelectedCardItemOrgParams();
            }
            _selectedCardItemOrgParams.assetsMgtService = p.assetsMgtService;
            _selectedCardItemOrgParams.cardRulesService = p.cardRulesService;
            _selectedCardItemOrgParams.cardDefinitionService = p.cardDefinitionService;
            _selectedCardItemOrgParams.equipmentRulesService = p.equipmentRulesService;
            _selectedCardItemOrgParams.currentMissionInfo = p.currentMissionInfo;
            _selectedCardItemOrgParams.showCardDetailsViewSignal = p.showCardDetailsViewSignal;
            return _selectedCardItemOrgParams;
        }

        /// <summary>
        /// p must be stored before ClearAll, which reads the selection callback from it. The
        /// borrowed-hero slot stays hidden until SetBorrowedCard.
        /// </summary>
        public void Populate(jalvabex.prirovex.sharedcomponents.core.IViewOrganizerParameter parameters)
        {
            p = (SelectedPartyPanelOrgParams)parameters;
            ClearAll();
            borrowedHeroPartyOrganizer.gameObject.SetActive(false);
        }

        public CardStateInfo GetTagCharacter()
        {
            return selectedCardsList[0];
        }

        //returns the slot selected
        public int SelectParty(CardStateInfo csi)
        {
            //determine the card info for the current char
            CardDefinitionInfo cdi = p.cardDefinitionService.GetCardDefinition(csi.cardDefinitionID);
            // Lowest empty slot: with slots 0 and 1 filled this gives 2. When all five are filled
            // it is -1, and the method returns that without changing any state.
            int availableIndex = GetAvailableIndex();
            if (availableIndex < 0)
            {
                return availableIndex;
            }
            
            selectedCardsList[availableIndex] = csi;
            _numAssignedChars++;
            bool isLeader = false;
            // The widget used is the first one still showing no card, found separately from
            // availableIndex; widget 0 is marked as leader.
            for (int i = 0; i < partyOrganizers.Length; i++)
            {
                if (partyOrganizers[i].HasCardStateInfo(null))
                {
                    if (i == 0)
                    {
                        isLeader = true;
                    }
                    else
                    {
                        isLeader = false;
                    }
                    SelectedCardItemOrgParams params1 = GetSelectedCardItemOrgParams();
                    params1.cdi = cdi;
                    params1.csi = csi;
                    params1.callback = p.OnUsedCharacterSelected;
                    params1.isLeader = isLeader;
                    params1.availableSelectionOrg = p.availableSelectionOrg;
                    params1.targetedElementTag = p.targetElementTag;
                    partyOrganizers [i].Populate(params1);

                    break;
                }
            }
            return availableIndex;
        }

        public void SetBorrowedCard(BorrowCardInfo borrowed)
        {
            SelectedCardItemOrgParams params1 = GetSelectedCardItemOrgParams();
            // Builds a fresh state from the borrowed card, with its level taken from its XP and
            // its stats including equipment modifiers. This card lives only in the borrowed
            // widget, not in selectedCardsList, so IsFull, Contains and GetSelectedParty ignore
            // it.
            CardDefinitionInfo cdi = p.cardDefinitionService.GetCardDefinition(borrowed.card.cardID);
            CardStateInfo csi = new CardStateInfo();
            Dictionary<SkillAction.Stats, float> statMods = p.equipmentRulesService.GetStatModifersFromEquipment(borrowed.card, cdi.equipmentProgressionDefID);
            csi.PopulateFromCardInfo(borrowed.card, cdi, p.cardRulesService.GetLevelForXP(borrowed.card.xp), statMods);
            params1.cdi = cdi;
            params1.csi = csi;
            params1.callback = p.OnBorrowedHeroSelected;
            params1.isLeader = false;
            params1.targetedElementTag = p.targetElementTag;
            borrowedHeroPartyOrganizer.Populate(params1);
            borrowedHeroPartyOrganizer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Full means no null entry remains among the five slots; the borrowed hero does not count.
        /// </summary>
        public bool IsFull()
        {
            int availableIndex = GetAvailableIndex();
            if (availableIndex == -1)
            {
                return true;
            }
            return false;
        }

        protected int GetAvailableIndex()
        {
            for (int i = 0; i < 5; i++)
            {
                if (selectedCardsList[i] == null)
                {
                    return i;
                }
            }
            return -1;
        }

        public void UnselectParty(CardStateInfo csi)
        {
            // Returning on null matters: HasCardStateInfo(null) matches every empty widget, so the
            // loop below would blank one of them.
            if (csi == null)
            {
                return;
            }

            // Matches by reference. A card not in the array leaves the count unchanged, though the
            // widget search below still runs.
            for (int i = 0; i < 5; i++)
            {
                if (selectedCardsList[i] == csi)
                {
                    selectedCardsList[i] = null;
                    _numAssignedChars--;
                    break;
                }
            }

            bool isLeader = false;
            for (int i = 0; i < partyOrganizers.Length; i++)
            {
                // Clearing the widget that holds this card leaves a gap; the remaining cards are
                // not shifted down.
                if (partyOrganizers[i].HasCardStateInfo(csi))
                {
                    if (i == 0)
                    {
                        isLeader = true;
                    }
                    else
                    {
                        isLeader = false;
                    }
                    SelectedCardItemOrgParams params1 = GetSelectedCardItemOrgParams();
                    params1.cdi = null;
                    params1.csi = null;
                    params1.callback = p.OnUsedCharacterSelected;
                    params1.isLeader = isLeader;
                    params1.availableSelectionOrg = p.availableSelectionOrg;
                    params1.targetedElementTag = p.targetElementTag;
                    partyOrganizers[i].Populate(params1);
                    break;
                }
            }
        }

        /// <summary>
        /// Linq Contains on the array, so Contains(null) is true whenever any slot is empty.
        /// </summary>
        public bool Contains(CardStateInfo csi)
        {
            return selectedCardsList.Contains(csi);
        }

        /// <summary>
        /// Empties all five slots and repopulates every widget as empty, with widget 0 flagged as
        /// leader and no element tag.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < 5; i++)
            {
                selectedCardsList[i] = null;
            }
            _numAssignedChars = 0;
            bool isLeader = false;
            for (int i = 0; i < partyOrganizers.Length; i++)
            {
                if (i == 0)
                {
                    isLeader = true;
                }
                else
                {
                    isLeader = false;
                }
                SelectedCardItemOrgParams params1 = GetSelectedCardItemOrgParams();
                params1.cdi = null;
                params1.csi = null;
                params1.callback = p.OnUsedCharacterSelected;
                params1.isLeader = isLeader;
                params1.availableSelectionOrg = p.availableSelectionOrg;
                params1.targetedElementTag = null;
                partyOrganizers[i].Populate(params1);
            }
        }

        public int GetPartyRating()
        {
            int r = 0;
            for (int i = 0; i < 5; i++)
            {
                if (selectedCardsList[i] != null)
                {
                    r += selectedCardsList[i].GetRatingWithEquipment();
                }
            }
            // The borrowed hero's rating is read from its widget, since it is not in the slot
            // array.
            CardStateInfo csi = borrowedHeroPartyOrganizer.GetCardStateInfo();
            if (csi != null)
            {
                r += csi.GetRatingWithEquipment();
            }
            return r;
        }

        /// <summary>
        /// Card definition IDs of filled slots in slot order, skipping empties and leaving out the
        /// borrowed hero. Two slots with the same definition give duplicate IDs.
        /// </summary>
        public List<string> GetSelectedParty()
        {
            List<string> selected = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                if (selectedCardsList[i] != null)
                {
                    selected.Add(selectedCardsList[i].cardDefinitionID);
                }
            }
            return selected;
        }
    }
}
