/*
 * Drives a badge widget with a count label and check and lock icons that are never shown together.
 * The count shows 1 to 3 as digits and anything higher as "3+". The overload taking a BadgeMode
 * chooses which icon to show. Only its default branch falls through to the numeric SetValue, so a
 * CHECKED or LOCKED badge keeps its previous text and stored value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace jalvabex.prirovex.monocle
{
    public class ButtonBadgeOrg : MonoBehaviour
    {
        public enum BadgeValue
        {
            NONE = 0,
            BLUE = 1
        }

        public TMP_Text badgeTextLabelTmp;

        public Image checkIcon;

        public Image lockIcon;

        /// <summary>
        /// Last count accepted by the numeric SetValue and returned by GetValue. It stays unchanged
        /// when the label reference is missing or the mode is CHECKED or LOCKED.
        /// </summary>
        private int value;

        protected BadgeMode mode;

        public void SetValue(int value, BadgeMode mode)
        {
            this.mode = mode;
            switch (this.mode)
            {
                case BadgeMode.CHECKED:
                    if (lockIcon != null)
                    {
                        lockIcon.gameObject.SetActive(false);
                    }
                    if (checkIcon != null)
                    {
                        checkIcon.gameObject.SetActive(true);
                    }
                    break;
                case BadgeMode.LOCKED:
                    if (lockIcon != null)
                    {
                        lockIcon.gameObject.SetActive(true);
                    }
                    if (checkIcon != null)
                    {
                        checkIcon.gameObject.SetActive(false);
                    }
                    break;
                default:
                    if (lockIcon != null)
                    {
                        lockIcon.gameObject.SetActive(false);
                    }
                    if (checkIcon != null)
                    {
                        checkIcon.gameObject.SetActive(false);
                    }
                    // Any mode other than CHECKED or LOCKED hides both icons and shows the number
                    // instead, with the default "3+" capping.
                    SetValue(value);
                    break;
            }
        }

        public void SetValue(int value, bool use3plus = true)
        {
            if (badgeTextLabelTmp == null)
            {
                return;
            }
            this.value = value;
            badgeTextLabelTmp.gameObject.SetActive(true);
            // Zero or negative hides the whole badge object, not just the label. The label was
            // already activated above, so it reappears once a positive value arrives. Example: 5
            // shows "3+", or "5" when use3plus is false.
            if (value <= 0)
            {
                base.gameObject.SetActive(false);
            }
            else
            {
                base.gameObject.SetActive(true);
                if (value > 3 && use3plus)
                {
                    badgeTextLabelTmp.text = "3+";
                }
                else
                {
                    badgeTextLabelTmp.text = value.ToString();
                }
            }
        }

        public int GetValue()
        {
            return value;
        }
    }
}
