/*
 * Displays a card's localized name and description in a panel and drives the parent CardInfoView's
 * character render through its signals. Show must run before OnCloseButton, because it stores the
 * parent view that the close handler dispatches to. Closing restores the render with its base
 * shown and requests back navigation.
 */
namespace jalvabex.prirovex.monocle
{
    using jalvabex.prirovex.monocle;
    using jalvabex.prirovex.sharedcomponents.audiomanager;
    using jalvabex.prirovex.sharedcomponents.core;
    using TMPro;
    using UnityEngine;

    public class CardInfoPanelOrg : UnityEngine.MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text cardNameLabel;
        [SerializeField] private TMPro.TMP_Text cardInfoLabel;
        private CardInfoView parentCardInfoView;

        public void Show(CardInfoView parentView, CardDefinitionInfo cardDefinitionInfo, bool wasAwakened)
        {
            this.parentCardInfoView = parentView;
            base.gameObject.SetActive(value:true);
            // Both labels show strings looked up through the card's localization keys, not the
            // keys themselves.
            this.cardNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefinitionInfo.GetLocKeyForName());
            this.cardInfoLabel.text = LocalizationManager.GetInstance().GetString(cardDefinitionInfo.GetLocKeyForDescription());
            CharacterRenderViewParams characterRenderViewParam = new CharacterRenderViewParams();
            characterRenderViewParam.enabled = true;
            characterRenderViewParam.cardDefinitionID = cardDefinitionInfo.cardDefinitionID;
            // The character base stays hidden while the panel is open; OnCloseButton dispatches a
            // parameter set that turns it back on.
            characterRenderViewParam.showCharacterBase = false;
            this.parentCardInfoView.showCharacterRenderViewSignal.Dispatch(characterRenderViewParam);
            this.parentCardInfoView.tapCharacterRenderViewSignal.Dispatch(wasAwakened);
        }

        public void Hide()
        {
            base.gameObject.SetActive(value:false);
        }

        public void OnCloseButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            CharacterRenderViewParams characterRenderViewParam = new CharacterRenderViewParams();
            characterRenderViewParam.enabled = true;
            characterRenderViewParam.showCharacterBase = true;
            this.parentCardInfoView.showCharacterRenderViewSignal.Dispatch(characterRenderViewParam);
            // Only signals the parent to navigate back; Hide is not called here, so the panel
            // stays active unless a listener deactivates it.
            this.parentCardInfoView.navBackButtonTriggered.Dispatch(true);
        }
    }
}
