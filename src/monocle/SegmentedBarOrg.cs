/*
 * Draws a character's health and turn-meter bars with divider segments. SetCardState binds a
 * combat card state and replaces the dividers, cloned from the prototypes, to match the health and
 * speed divisions. It then calls Refresh, which reads max health, target health and the
 * recoverable fill. Each frame, Update moves the shown health one step toward the target, colours
 * the fill by percentage and copies the turn-meter percentage straight to its fill.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.combat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using Random = System.Random;

namespace jalvabex.prirovex.monocle
{
    public class SegmentedBarOrg : MonoBehaviour
    {
        [SerializeField]
        public Image hpFill;

        [SerializeField]
        public Image hpRecoverableFill;

        [SerializeField]
        public RectTransform hpSegmentParent;

        [SerializeField]
        public GameObject hpSegmentProto;

        #region public members
        [SerializeField]
        public Image turnFill;

        [SerializeField]
        public RectTransform turnSegmentParent;

        [SerializeField]
        public GameObject turnSegmentProto;

        /// <summary>
        /// When set, Update re-reads health every frame. Otherwise the bar only moves toward the
        /// values taken at the last Refresh.
        /// </summary>
        [SerializeField]
        public bool autoHealthFill;

        #endregion

        /// <summary>
        /// Dividers made for the bound card. This component owns them and destroys them on the next
        /// non-null SetCardState.
        /// </summary>
        private List<GameObject> tempSegments = new List<GameObject>();

        private CombatCardState currentCombatCardState = null;

        #region health fill animation vars
        
        private int previousMaxHP = 0;

        private int currentMaxHP = 0;

        private int targetMaxHP = 0;

        private int previousHP = 0;

        private int currentHP = 0;

        private int targetHP = 0;

        private int previousRecoverableHP = 0;

        private int currentRecoverableHP = 0;

        private int targetRecoverableHP = 0;

        /// <summary>
        /// Step per frame as a fraction of max health, e.g. 3% of 500 HP is 15 HP a frame.
        /// </summary>
        private float fillRate = 0.03f;

        private int minChange = 2;

        /// <summary>
        /// Smallest fill drawn, so the bar stays visible even at 0 HP.
        /// </summary>
        private float minFillShown = 0.02f;

        #endregion

        /// <summary>
        /// Passing null unbinds the bar so that Update stops, but the old dividers and the active
        /// state stay as they are.
        /// </summary>
        public void SetCardState(CombatCardState cardState) {

            currentCombatCardState = cardState;

            if (currentCombatCardState != null) {

                gameObject.SetActive(true);

                List<GameObject> tempRemoveSegments = new List<GameObject>(tempSegments);
                tempSegments = new List<GameObject>();
                
                foreach (GameObject segment in tempRemoveSegments) {
                    Destroy(segment);
                }
                
                var divisions = MonocleGameConstants.CalculateHealthDivisions(cardState.GetMaxHealth());

                // N divisions need N-1 dividers, e.g. 4 divisions create 3 segments.
                for (int i = 0; i < (divisions - 1); i++)
                {
                    GameObject gameObject2 = UnityEngine.Object.Instantiate(hpSegmentProto, hpSegmentParent);
                    gameObject2.SetActive(true);
                    gameObject2.transform.localScale = Vector3.one;
                    gameObject2.name = "Temp Health Segment";
                    tempSegments.Add(gameObject2);
                }

                divisions = MonocleGameConstants.CalculateSpeedDivisions(cardState.GetSpeedWithEquipmentAndOngoingEffects());

                for (int i = 0; i < (divisions - 1); i++)
                {
                    GameObject gameObject2 = UnityEngine.Object.Instantiate(turnSegmentProto, turnSegmentParent);
                    gameObject2.SetActive(true);
                    gameObject2.transform.localScale = Vector3.one;
                    gameObject2.name = "Temp Speed Segment";
                    tempSegments.Add(gameObject2);
                }

                Refresh();
            }
        }

        public void Refresh() {

            if (currentCombatCardState != null) {

                currentMaxHP = currentCombatCardState.GetMaxHealth();
                targetHP = (int)currentCombatCardState.health;
                hpRecoverableFill.fillAmount = currentCombatCardState.GetRecoverableHealthPct();
            }

        }

        public void Update() {

            if (currentCombatCardState == null){

                return;

            }

            if (autoHealthFill) {

                Refresh();
            }

            // currentHP starts at 0 and is not reset on SetCardState. A first card fills up from
            // empty, and a rebound bar animates from the previous card's value.
            int hpDiff = targetHP - currentHP;

            if (hpDiff != 0) {
                // The step is 3% of max health. If that is under minChange, the bar moves 2 when
                // more than 2 away, or closes the exact gap otherwise. E.g. max 40 gives 1, which
                // is raised to 2, and a gap of 1 then moves by 1.
                var change = (int)(currentMaxHP * fillRate);


                if (change < minChange)
                {
                    if (Math.Abs(targetHP - currentHP) > minChange)
                    {
                        change = Int32.Parse(minChange.ToString());
                    }
                    else
                    {
                        change = Math.Abs(targetHP - currentHP);
                    }
                }

                // The step takes the gap's sign and is capped at the gap, so the shown value never
                // overshoots the target.
                if (hpDiff < 0)
                {
                    change *= -1;

                    change = Math.Max(change, hpDiff);
                }
                else
                {
                    change = Math.Min(change, hpDiff);
                }

                currentHP += change;

                // Clamping keeps the fill ratio within 0..1 even if the target lies outside that
                // range.
                currentHP = Math.Max(currentHP, 0);

                currentHP = Math.Min(currentHP, currentMaxHP);

                float fillAmt = (float)currentHP / (float)currentMaxHP;

                fillAmt = Math.Max(fillAmt, minFillShown); // ensure a minimum fill, so that the image bar is always visible, otherwise it makes bad vectors

                hpFill.fillAmount = fillAmt;

                hpFill.color = MonocleGameConstants.ColorForHealth(fillAmt);
            }

            // The turn meter is applied every frame with no easing, unlike health.
            var turnPct = currentCombatCardState.GetTurnMeterPct();

            turnFill.fillAmount = turnPct;
        }
    }
}
