/*
 * Shows a star rating and a results text, then closes on a left mouse press and runs the callback
 * passed to Show.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class BattleResultsPanelOrg : MonoBehaviour
	{
        [SerializeField]
        private MissionStarOrg missionStarOrg;
        [SerializeField]
        private TMP_Text resultsText;
        [SerializeField]
        private Animator animator;

        private System.Action closeCallback;

        public void Show(string resultsString, int starCount, System.Action callback)
        {
            gameObject.SetActive(true);

            this.missionStarOrg.gameObject.SetActive(true);
            this.missionStarOrg.SetStarLevel(starCount);
            this.resultsText.text = resultsString;

            this.closeCallback = callback;
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        /// <summary>
        /// GetMouseButton is true on every frame the button is held, but Hide deactivates the
        /// object and Update stops, so the callback runs once after each Show.
        /// </summary>
        private void Update()
        {
            if(Input.GetMouseButton(0))
            {
                Hide();
                if (this.closeCallback != null)
                    this.closeCallback();
            }
        }
    }
}
