/*
 * Forwards pointer input on the character image to the card details view: every drag event sends
 * its horizontal pixel delta through the rotate signal, and a click that is not part of a drag
 * sends false through the tap signal.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace jalvabex.prirovex.monocle
{

    public class CharacterImageRotator : MonoBehaviour, IDragHandler, IPointerClickHandler
    {
        #region Members

        [SerializeField] private CardDetailsView cardDetailsView;

        #endregion

        #region IPointerClickHandler

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!eventData.dragging)
            {
                cardDetailsView.tapCharacterRenderViewSignal.Dispatch(false);
            }
        }

        #endregion

        #region IDragHandler

        public void OnDrag(PointerEventData eventData)
        {
            cardDetailsView.rotateCharacterRenderViewSignal.Dispatch(eventData.delta.x);
        }

        #endregion
    }
}
