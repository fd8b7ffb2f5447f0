/*
 * Defines a tab's display parameters and the tab component that shows them. Populate copies the
 * label, badge, interactability and initial selection from a TabItemOrgParams. The selection flag
 * then follows the toggle through its change listener and through SetSelected. Every frame, Update
 * repaints the arrows and label style from that flag, so styling appears only after Populate has
 * run.
 */
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class TabItemOrgParams : IViewOrganizerParameter
    {
        public bool isActive = false;
        public string label;
        public int badgeValue = 0;
        public Color selectedTextColor;
        public Color unselectedTextColor;
		public bool isInteractable = true;
        /// <summary>
        /// When false, Populate hides both arrows and SetArrowUp never shows them again.
        /// </summary>
        public bool showArrows = true;
    }

    public class TabItemOrg : MonoBehaviour, IViewOrganizer
    {
        [SerializeField]
        Image arrowUp;
        [SerializeField]
        Image arrowDown;
        [SerializeField]
        Button btn;
        [SerializeField]
        Toggle toggle;   // tabs are toggleable so that one is always selected
        [SerializeField]
        TMP_Text label;
        [SerializeField]
        ButtonBadgeOrg badge;
        /// <summary>
        /// Serialized but cleared in Awake; the live value comes from Populate, SetSelected and the
        /// toggle listener.
        /// </summary>
        [SerializeField]
        public bool isSelected = false;
        private TabItemOrgParams parameters;
        private float unselectedFontSize;
        private float selectedFontSize;

        public TabItemOrg(){

        }

        // Use this for initialization
        public void Awake()
        {
            isSelected = false;

        if (label != null)
        {
            // Font sizes are read once from the label as authored, with the selected size 2
            // larger: 24 unselected gives 26 selected.
            unselectedFontSize = label.fontSize;
            selectedFontSize = label.fontSize + 2f;
        }
           
        }
        public void Start()
        {
            // The listener is added in Start, so toggle must be assigned. Setting toggle.isOn in
            // SetSelected can fire this listener too.
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        // Update is called once per frame
        public void Update()
        {
            // The look is repainted from isSelected every frame rather than only when the flag
            // changes.
            SetArrowUp( isSelected );
        }

        public void SetSelected( bool b )
        {
            isSelected = b;

           
            if (toggle != null)
            {
                toggle.isOn = b;
            }
 
        }

        public void SetBadgeValue(int v)
        {
            if(badge != null)
                badge.SetValue( v );
        }

        protected void OnValueChanged(bool istapped)
        {
            Debug.Log("OnValueChanged " + this.name + " " + istapped);
            // The click sound plays only on a change into the selected state, not on deselection
            // or a repeated on.
            if(isSelected != istapped && istapped){
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            }
            isSelected = istapped;
        }

        public void Populate( IViewOrganizerParameter p )
        {
            // A parameter of any other type throws an InvalidCastException on this cast.
            parameters = (TabItemOrgParams)p;
            if (label != null)
            {
                label.text = parameters.label;
            }
            if(badge != null){
                badge.SetValue(parameters.badgeValue);
            }
            if (btn != null)
            {
                btn.interactable = parameters.isInteractable;
            }
            if (toggle != null)
            {
                toggle.interactable = parameters.isInteractable;
            }
            if( !parameters.showArrows )
            {
                if(arrowUp != null)
                    arrowUp.gameObject.SetActive(false);
                if (arrowDown != null)
                    arrowDown.gameObject.SetActive(false);
            }
            // Only the flag is set here; toggle.isOn is left as it is, and the look catches up on
            // the next Update.
            isSelected = parameters.isActive;
        }
        
        protected void SetArrowUp( bool show )
        {
            
            // Arrows follow the selection only when showArrows is set; the label styling below
            // applies either way once parameters exist.
            if( parameters != null && parameters.showArrows )
            {
                if(arrowDown != null)
                    arrowDown.gameObject.SetActive( !show );
                if(arrowUp != null)
                    arrowUp.gameObject.SetActive( show );
            }

            if( show )
            {
                if( parameters != null && label != null ) {
                    label.color = parameters.selectedTextColor;
                    label.fontStyle = FontStyles.Bold;
                    label.fontSize = selectedFontSize;
                }
            }
            else
            {
                if( parameters != null && label != null) {
                    label.color = parameters.unselectedTextColor;
                    label.fontStyle = FontStyles.Normal;
                    label.fontSize = unselectedFontSize;
                }
            }
        }
    }

}
