// Stand-in for Unity: the UnityEngine.EventSystems pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's handler interfaces derive from IEventSystemHandler; these derive from nothing.
    /// </summary>
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
