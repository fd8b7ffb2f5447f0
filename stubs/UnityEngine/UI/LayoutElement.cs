// Stand-in for Unity: UnityEngine.UI.LayoutElement (preferred size kept; -1 means unset).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public virtual float preferredWidth { get; set; } = -1f;
    }
}
