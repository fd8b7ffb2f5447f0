// Stand-in for Unity: UnityEngine.UI.Selectable (interactable state, colours, sprites, selection and automatic up/down navigation).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        // The enabled selectables, for navigation.
        static readonly List<Selectable> s_List = new List<Selectable>();

        Image _image;

        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
        };

        public SpriteState spriteState { get; set; }

        // The graphic the selectable tints: the one given, else the Image on the same object.
        public Image image
        {
            get => _image != null ? _image : GetComponent<Image>();
            set => _image = value;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.currentSelectedGameObject == gameObject) return;
            system.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnUp() => FindSelectable(transform.rotation * Vector3.up);
        public Selectable FindSelectableOnDown() => FindSelectable(transform.rotation * Vector3.down);

        // Automatic navigation: the enabled, interactable selectable lying in that direction that is
        // most in line and nearest (highest dot / squared distance).
        Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 pos = transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable sel in s_List)
            {
                if (sel == this || sel == null || !sel.interactable) continue;
                Vector3 v = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }

        protected virtual void OnEnable()
        {
            s_List.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_List.Remove(this);
        }
    }
}
