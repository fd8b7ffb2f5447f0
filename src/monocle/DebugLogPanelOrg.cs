/*
 * Shows Unity log messages as prefab rows in a scrolling list. Initialize destroys the existing
 * rows and turns logging on. HandleLog then adds one row per message until StopLogging is called.
 * Show reveals the panel scrolled to the bottom.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class DebugLogPanelOrg : MonoBehaviour
    {
        [SerializeField] private GameObject contentParent;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private DebugLogElement debugLogElementPrefab;

        private bool logMessages = false;

        public void Initialize()
        {
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }

            logMessages = true;
        }

        public void StopLogging()
        {
            logMessages = false;
        }

        public void HandleLog(LogType logType, string logString)
        {
            // Assert messages are dropped without creating a row, as is anything that arrives
            // before Initialize or after StopLogging.
            if (!logMessages || logType == LogType.Assert)
            {
                return;
            }

            int maxLength = 400;
            var debugLogElement = Instantiate(debugLogElementPrefab, contentParent.transform);
            debugLogElement.transform.localScale = Vector3.one;

            if (logString.Length > maxLength)
            {
                // A 1000-character message becomes its first 400 characters plus an ellipsis, 403
                // characters in all.
                logString = logString.Substring(0, maxLength) + "...";
            }

            string formattedLog;
            switch (logType)
            {
                case LogType.Warning:
                    formattedLog = "<color=yellow>Warning:</color> " + logString;
                    break;
                case LogType.Error:
                    formattedLog = "<color=red>Error:</color> " + logString;
                    break;
                default:
                    formattedLog = logString;
                    break;
            }
            debugLogElement.textLabel.text = formattedLog;

            // Delete old logs if we have too many
            while (contentParent.transform.childCount > 50)
            {
                Transform oldest = contentParent.transform.GetChild(0);
                // Destroy takes effect later, so the row is unparented first; without this,
                // childCount would not drop and the loop would never end.
                oldest.SetParent(null, false);
                Destroy(oldest.gameObject);
            }
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
            // Zero is the bottom of the vertical scroll range, so the newest rows are visible.
            scrollRect.verticalNormalizedPosition = 0;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnCloseButton()
        {
            Hide();
        }
    }
}
