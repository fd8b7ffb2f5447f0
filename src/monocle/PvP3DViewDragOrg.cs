/*
 * Forwards each pointer drag delta on this UI object to the parent view's ScrollCamera, so
 * dragging scrolls the 3D view.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace jalvabex.prirovex.monocle
{
    public class PvP3DViewDragOrg : MonoBehaviour, IDragHandler
    {
        [SerializeField] private PvP3DView parentView;

        private void Start()
        {

        }

        private void Update()
        {

        }


        public void OnDrag(PointerEventData eventData)
        {
            parentView.ScrollCamera(eventData.delta);
        }
    }
}
