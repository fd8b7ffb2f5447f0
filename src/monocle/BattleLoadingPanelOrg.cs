/*
 * Shows a loading panel, times how long it stays visible and reports start and end analytics
 * events through the parent view's server manager. Show resets the timer, Update adds to it while
 * the object is active, and Hide turns it into a whole-second count for the end event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

using jalvabex.prirovex.monocle;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    public class BattleLoadingPanelOrg : MonoBehaviour
    {
		private BattleStageView parentBattleStageView;

        /// <summary>
        /// Update adds to this only while the GameObject is active, because Unity does not call
        /// Update on inactive objects.
        /// </summary>
        public float timeShownInSeconds;

        public void Show(BattleStageView parent)
        {
			this.parentBattleStageView = parent;

            gameObject.SetActive(true);
            timeShownInSeconds = 0.0f;

			// Without a parent view no analytics are sent, here or in Hide.
			if( parentBattleStageView != null ){
				ServerManager serverManager = parentBattleStageView.serverService.GetServerManager();
				serverManager.RecordAnalytics("loadingScreenStart", parentBattleStageView.timeService.s.time, new List<object>{ "loadType", "Battle" }, () => {}, (string err, ErrorResponse errorResp) => {
					Debug.LogError("Adjust attribution failed: " + err + " " + errorResp.message);
				});
			}
        }

        public void Hide()
        {
            // The activeSelf check stops repeated Hide calls from sending a second end event.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                // record the analytics about how long we showed the loading panel for

                int elapsedSeconds = (int)Math.Ceiling(timeShownInSeconds);

				// elapsedSeconds is rounded up, so a panel shown for 2.1 seconds is reported as 3.
				if( parentBattleStageView != null ){
					ServerManager serverManager = parentBattleStageView.serverService.GetServerManager();
					serverManager.RecordAnalytics("loadingScreenEnd", parentBattleStageView.timeService.s.time, new List<object>{ "loadType", "Battle", "elapsedLoadingSeconds", elapsedSeconds }, () => {}, (string err, ErrorResponse errorResp) => {
						Debug.LogError("Adjust attribution failed: " + err + " " + errorResp.message);
					});
				}

            }
        }

        void Update()
        {
            timeShownInSeconds += Time.deltaTime;
        }
    }
}
