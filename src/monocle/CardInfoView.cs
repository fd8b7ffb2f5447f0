/*
 * Opens a card detail panel. Show activates the object, looks up the card definition by ID and
 * passes it, with the awakened flag, to the panel component. Hiding, including through the
 * back-navigation hook, only deactivates the object.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class CardInfoView : View, jalvabex.prirovex.sharedcomponents.core.IGameComponent<CardInfoViewParams>, jalvabex.prirovex.sharedcomponents.core.HideableGameComponent
    {
        /// <summary>
        /// This is assigned in the scene and renders the card details; Show calls it without a null
        /// check.
        /// </summary>
        [SerializeField] private CardInfoPanelOrg cardInfoPanelOrg;

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }
        [Inject]
        public ShowCharacterRenderViewSignal<CharacterRenderViewParams> showCharacterRenderViewSignal { get; set; }
        [Inject]
        public TapCharacterRenderViewSignal<bool> tapCharacterRenderViewSignal { get; set; }

        [Inject]
        public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {

        }

        
        // jalvabex.prirovex.sharedcomponents.core.IGameComponent

        public virtual void Init()
        {
            
        }

        public void Show(CardInfoViewParams viewParams)
        {
            // Activation comes before the lookup, so the object stays active even if the lookup or
            // the panel call throws.
            gameObject.SetActive(true);

            CardDefinitionInfo currentCard = cardDefinitionService.GetCardDefinition(viewParams.cardDefinitionID);


            // The awakened flag is forwarded unchanged from the view parameters.
            cardInfoPanelOrg.Show(this, currentCard, viewParams.wasAwakened);

        }

        //no parameters needed to hide...

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        //jalvabex.prirovex.sharedcomponents.core.HideableGameComponent
        public bool OnNavBackButtonTriggered()
        {
            // This always hides and reports true, whatever the current visibility.
            Hide();
            return true;
        }

        public void OnPlayerModelUpdated()
        {
        }

    }
}
