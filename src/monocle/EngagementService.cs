/*
 * Turns engagement replies from the analytics service into promotional popups and keeps per-promo
 * view state in PlayerPrefs. CheckDecisionPoint asks analyticsService about a decision point and
 * routes the reply to OnDecisionPointInstructionsReceived. That handler builds popup parameters,
 * prunes expired promos with CleanUpKeys and registers the promo ID with CheckPromoId. It then
 * uses the stored view count and reset window to decide whether to record a view and dispatch the
 * popup, whose call-to-action is OnNavStoreButton. State lives under the list key
 * promoActiveMessages and under the promo ID plus _promoEndTime, _promoNumberOfViews or
 * _promoLastViewedTime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class EngagementService
    {
        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }

        [Inject]
        public ShowSimpleMessagePopupSignal<PanelSimpleMessageOrgParams> showSimpleMessagePopupSignal { get; set; }

        [Inject]
        public NavigateDeepLinkSignal<string, IViewParams> navigateDeepLinkSignal { get; set; }

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        /// <summary>
        /// Passes OnDecisionPointInstructionsReceived as the callback, so the reply for
        /// decisionPointKey is handled by the promo logic below.
        /// </summary>
        public void CheckDecisionPoint(string decisionPointKey)
        {
            analyticsService.RequestEngagement(decisionPointKey, OnDecisionPointInstructionsReceived);
        }

        public void OnDecisionPointInstructionsReceived(Dictionary<string, object> parameters)
        {
            // A null or empty reply is logged and ignored, so no PlayerPrefs key is touched and
            // CleanUpKeys does not run.
            if (parameters == null || parameters.Count < 1)
            {
                Debug.Log("DDNA decision point reached but null parameter returned.");
                return;
            }

            // Replies without promoMessageType, or with any type other than simplePromoMessage,
            // fall through without effect.
            if (parameters.ContainsKey("promoMessageType"))
            {
                switch (parameters["promoMessageType"].ToString())
                {
                    case "simplePromoMessage":
                        {
                            PanelSimpleMessageOrgParams spm = new PanelSimpleMessageOrgParams();
                            spm.assetsMgtService = assetsMgtService;
                            // The title defaults to an empty key and is replaced only when
                            // promoTitleLocKey is present.
                            spm.titleLocKey = string.Empty;
                            spm.OnCTA = OnNavStoreButton;
                            // These keep their defaults when the reply omits them: reset hours 0
                            // means the promo shows at most once while its view count is stored,
                            // and a null ID means no popup is shown at all.
                            long promoResetHours = 0;
                            string promoMessageID = null;
                            DateTime? promoEndTime = null;

                            // The literal value none becomes null for the deep link, asset bundle
                            // and image keys, so a reply can clear each one explicitly; the direct
                            // casts require these values to arrive as strings.
                            if (parameters.ContainsKey("promoDeeplinkKey"))
                            {
                                spm.deeplinkKey = (string)parameters["promoDeeplinkKey"];
                                if ("none".Equals(spm.deeplinkKey))
                                {
                                    spm.deeplinkKey = null;
                                }
                            }

                            if (parameters.ContainsKey("promoAssetBundle"))
                            {
                                spm.assetBundleKey = (string)parameters["promoAssetBundle"];
                                if ("none".Equals(spm.assetBundleKey))
                                {
                                    spm.assetBundleKey = null;
                                }
                            }

                            if (parameters.ContainsKey("promoImageKey"))
                            {
                                spm.imageAssetKey = (string)parameters["promoImageKey"];
                                if ("none".Equals(spm.imageAssetKey))
                                {
                                    spm.imageAssetKey = null;
                                }
                            }

                            // These are direct unboxing casts: promoShowCancelButton must arrive
                            // as a bool and promoResetHours as a long, or an InvalidCastException
                            // leaves this handler; a boxed int for the hours, for instance, does
                            // not unbox to long.
                            if (parameters.ContainsKey("promoShowCancelButton"))
                            {
                                spm.showCancelButton = (bool)parameters["promoShowCancelButton"];
                            }

                            if (parameters.ContainsKey("promoTextLocKey"))
                            {
                                spm.messageLocKey = (string)parameters["promoTextLocKey"];
                            }

                            if (parameters.ContainsKey("promoCTATitleLocKey"))
                            {
                                spm.ctaLocKey = (string)parameters["promoCTATitleLocKey"];
                            }

                            if (parameters.ContainsKey("promoTitleLocKey"))
                            {
                                spm.titleLocKey = (string)parameters["promoTitleLocKey"];
                            }

                            if (parameters.ContainsKey("promoResetHours"))
                            {
                                promoResetHours = (long)parameters["promoResetHours"];
                            }

                            if (parameters.ContainsKey("promoMessageID"))
                            {
                                promoMessageID = (string)parameters["promoMessageID"];
                            }

                            // Parsed with the invariant culture; if parsing fails the error is
                            // logged and promoEndTime stays null, so no new end time is stored for
                            // this promo.
                            if (parameters.ContainsKey("promoEndTime"))
                            {
	                            string tempEndTime = ( string )parameters["promoEndTime"];

	                            try {
                                	CultureInfo provider = CultureInfo.InvariantCulture;
                                	promoEndTime = DateTime.Parse(tempEndTime, provider);
                            	} catch (System.Exception ex) {
                                	Debug.Log(ex.Message + " " + tempEndTime + " " + ex.StackTrace);
                            	}
                            }

                            // Expired promos are pruned before this promo's counters are read, so
                            // a promo whose stored end time has passed starts again from zero
                            // views; the pass also rewrites the list with a ';' after every ID,
                            // the form CheckPromoId appends to.
                            CleanUpKeys();

                            // Without a promo ID nothing is recorded or shown, even though the
                            // popup parameters were built.
                            if (promoMessageID != null)
                            {
                                // Registers the ID in promoActiveMessages so a later CleanUpKeys
                                // pass can find and expire it; the end time from this reply then
                                // overwrites any stored one.
                                CheckPromoId(promoMessageID);
                                if (promoEndTime !=null)
                                {
                                    PlayerPrefs.SetString(promoMessageID + "_promoEndTime", promoEndTime.Value.ToBinary().ToString());
                                }
                                // On first sight of an ID, a view count of 0 and the time from
                                // timeService.s.time are written, so the reset check below
                                // measures from this first encounter.
                                int promoNumberOfViews = 0;
                                DateTime promoLastViewedTime = timeService.s.time;

                                if (PlayerPrefs.HasKey(promoMessageID + "_promoNumberOfViews"))
                                {
                                    promoNumberOfViews = PlayerPrefs.GetInt(promoMessageID + "_promoNumberOfViews");
                                }
                                else
                                {
                                    PlayerPrefs.SetInt(promoMessageID + "_promoNumberOfViews", promoNumberOfViews);
                                }

                                if (PlayerPrefs.HasKey(promoMessageID + "_promoLastViewedTime"))
                                {
                                    // Times are kept as DateTime.ToBinary values written as
                                    // decimal strings; Convert.ToInt64 and DateTime.FromBinary
                                    // turn them back into a DateTime.
                                    long temp = Convert.ToInt64(PlayerPrefs.GetString(promoMessageID + "_promoLastViewedTime"));
                                    promoLastViewedTime = DateTime.FromBinary(temp);
                                }
                                else
                                {
                                    PlayerPrefs.SetString(promoMessageID + "_promoLastViewedTime", timeService.s.time.ToBinary().ToString());
                                }

                                // With a non-zero reset period, timeService.HasReset decides
                                // whether the window since the last view has passed; if it has,
                                // the count drops to 0 and the last-view time is set to
                                // timeService.s.time.
                                if (promoResetHours != 0 && timeService.HasReset(promoLastViewedTime, (int)promoResetHours))
                                {
                                    promoNumberOfViews = 0;
                                    PlayerPrefs.SetInt(promoMessageID + "_promoNumberOfViews", promoNumberOfViews);
                                    promoLastViewedTime = timeService.s.time;
                                    PlayerPrefs.SetString(promoMessageID + "_promoLastViewedTime", promoLastViewedTime.ToBinary().ToString());
                                }

                                // A negative reset period forces the count to 0 in memory only, so
                                // the popup appears on every reply for this ID; with -1, each
                                // answer from the decision point shows it again.
                                if (promoResetHours < 0)
                                {
                                    promoNumberOfViews = 0;
                                }

                                // Shows the popup only while the count is below 1. The view is
                                // reported to the server with empty success and error callbacks,
                                // the popup signal is dispatched, and the count and last-view time
                                // are saved. With reset hours 0, a second reply for the same ID
                                // reads count 1 and shows nothing.
                                if (promoNumberOfViews < 1)
                                {
                                    serverService.GetServerManager().RecordAnalytics("promoMessageViewed", timeService.s.time, new List<object> { "promoMessageID", promoMessageID }, delegate { }, delegate (String err, server.Requests.ErrorResponse handler) { });
                                    showSimpleMessagePopupSignal.Dispatch(spm);
                                    promoNumberOfViews++;
                                    PlayerPrefs.SetInt(promoMessageID + "_promoNumberOfViews", promoNumberOfViews);
                                    PlayerPrefs.SetString(promoMessageID + "_promoLastViewedTime", timeService.s.time.ToBinary().ToString());
                                }

                            }


                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Call-to-action handler assigned to each popup; a null or empty deep link does nothing,
        /// otherwise navigation is dispatched with NoParams.NONE.
        /// </summary>
        public void OnNavStoreButton(string deeplink)
        {
            if (!string.IsNullOrEmpty(deeplink))
            {
                navigateDeepLinkSignal.Dispatch(deeplink, NoParams.NONE);
            }
        }

        protected void OnStoreClosed()
        {

        }

        /// <summary>
        /// Adds key to the ';'-separated promoActiveMessages list unless an identical entry is
        /// already there; the comparison is exact and case-sensitive.
        /// </summary>
        public void CheckPromoId(string key)
        {
            string tempString = null;
            if (PlayerPrefs.HasKey("promoActiveMessages"))
            {
                tempString = PlayerPrefs.GetString("promoActiveMessages");
                string[] tempIds = tempString.Split(';');

                foreach (string tid in tempIds)
                {
                    if (tid == key)
                    {
                        // Already have an entry for this promo
                        return;
                    }
                }
                // The key is appended right after the existing text, so this relies on the list
                // already ending in ';' as CleanUpKeys writes it: list A; plus key B gives A;B;.
                tempString = tempString + key + ";";
            }
            else
            {
                // No entry found, so save the key
                tempString = key;
            }
            PlayerPrefs.SetString("promoActiveMessages", tempString);
        }


        /// <summary>
        /// Removes each listed promo whose stored end time is earlier than timeService.s.time,
        /// deleting its end time, view count and last-view keys and dropping it from
        /// promoActiveMessages. IDs without an end-time key stay listed.
        /// </summary>
        public void CleanUpKeys()
        {
            if (PlayerPrefs.HasKey("promoActiveMessages"))
            {
                string tempString = PlayerPrefs.GetString("promoActiveMessages");
                string[] tempIds = tempString.Split(';');
                List<string> removals = new List<string>();

                foreach (string tid in tempIds)
                {
                    if (PlayerPrefs.HasKey(tid + "_promoEndTime"))
                    {
                        string tempendtime = PlayerPrefs.GetString(tid + "_promoEndTime");
                        // An empty stored end time is deleted but the ID stays listed; later
                        // passes then find no end-time key and keep it.
                        if (!string.IsNullOrEmpty(tempendtime))
                        {
                            // A stored value that is not a number makes Convert.ToInt64 throw,
                            // which ends the pass before the list is rewritten.
                            long savedTime = Convert.ToInt64(tempendtime);
                            DateTime convTime = DateTime.FromBinary(savedTime);
                            if (convTime < timeService.s.time)
                            {
                                // time for some clean up
                                if (PlayerPrefs.HasKey(tid + "_promoLastViewedTime"))
                                {
                                    PlayerPrefs.DeleteKey(tid + "_promoLastViewedTime");
                                }
                                if (PlayerPrefs.HasKey(tid + "_promoNumberOfViews"))
                                {
                                    PlayerPrefs.DeleteKey(tid + "_promoNumberOfViews");
                                }
                                PlayerPrefs.DeleteKey(tid + "_promoEndTime");
                                removals.Add(tid);
                            }
                        }
                        else
                        {
                            PlayerPrefs.DeleteKey(tid + "_promoEndTime");
                        }

                    }
                }

                // The list is rebuilt from the original split: empty tokens, such as the one after
                // a trailing ';', are skipped, and each kept ID gets its own ';'. Example: A;B;
                // with A expired becomes B;, and a lone B becomes B;.
                tempString = string.Empty;

                foreach (string tid in tempIds)
                {
                    if (!string.IsNullOrEmpty(tid))
                    {
                        if (!removals.Contains(tid))
                        {
                            tempString = tempString + tid + ";";
                        }
                    }
                }
                PlayerPrefs.SetString("promoActiveMessages", tempString);
            }
            else
            {
                // A missing list is only logged and not created here; CheckPromoId creates it.
                Debug.Log("Can't find key for promoActiveMessages");
            }
        }

    }
}
