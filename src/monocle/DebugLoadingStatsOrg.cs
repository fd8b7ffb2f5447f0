/*
 * Fills two parallel text fields from the telemetry service's logged events, one with the names
 * and the other with the values plus a millisecond suffix, then activates the panel; Hide only
 * deactivates it.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class DebugLoadingStatsOrg : MonoBehaviour
    {
        [SerializeField]
        public TMPro.TMP_Text loadingStatsText;

        [SerializeField]
        public TMPro.TMP_Text loadingStatsValues;

        private DebugCommandsView parentDebugCommandsView;

        public void Show(DebugCommandsView parentView)
        {
            this.parentDebugCommandsView = parentView;
            // Clearing first keeps repeated Show calls from appending onto the previous listing.
            loadingStatsText.text = string.Empty;
            loadingStatsValues.text = string.Empty;

            foreach (var loadedEvent in parentDebugCommandsView.telemetryService.loggedEvents)
            {
                loadingStatsText.text += loadedEvent.Key + "\n";
                loadingStatsValues.text += loadedEvent.Value + " ms\n";
            }

            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
