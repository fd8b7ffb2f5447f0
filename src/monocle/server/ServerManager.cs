/*
 * Gives the client one gateway to the game server. Each public call packs its arguments into a
 * request object or URL and starts a coroutine, and all of these end in the generic DoRequest.
 * DoRequest waits for local configuration, queues calls behind a shared requestInProgress flag,
 * sends JSON over HTTP and decodes the reply with LitJson: a call without a body is a GET, a call
 * with one is a POST, and large bodies are gzipped. The session and configuration version set
 * after authentication are added as headers to later calls. Failures go either to the call's own
 * error callback or to class-wide events for expired sessions, required upgrades and lost
 * connections, while analytics and telemetry are queued and sent in batches from Update and on
 * pause.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using Unity.IO.Compression;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server
{
    /// <summary>
    /// A MonoBehaviour so that it can start coroutines and receive Update and pause callbacks.
    /// Unity runs coroutines on the main thread between frames, which is why a plain bool field is
    /// enough to queue requests behind one another.
    /// </summary>
    public class ServerManager : MonoBehaviour
    {
        const string k_AnonymousAuthType = "ANONYMOUS";

        // If an uncompressed request is over this size in bytes, gzip it before sending.
        const int MIN_BYTES_FOR_COMPRESSION = 1024;

        /// <summary>
        /// Must be assigned before any request goes out. DoRequest and the three GameServer
        /// properties read its conf, so a null service throws instead of waiting the way a null
        /// conf does.
        /// </summary>
        public ILocalConfigService LocalConfService
        {
            get;
            set;
        }

        /// <summary>
        /// Read on every request to build the URL. It throws instead of returning a fallback, both
        /// while conf is still null and when the current environment's hostname is null or empty.
        /// </summary>
        public string GameServerHostname
        {
            get
            {
                if (LocalConfService.conf == null)
                {
                    throw new Exception("Local conf is not initialized yet");
                }

                string hostname = LocalConfService.conf.config.gameServerHostname;

                if (string.IsNullOrEmpty(hostname))
                {
                    throw new Exception("No game server hostname configured for the current environment");
                }

                return hostname;
            }
        }

        /// <summary>
        /// A port of 0 or below, for example 0 or -1, counts as not configured and throws. Only
        /// positive values reach the URL.
        /// </summary>
        public int GameServerPort
        {
            get
            {
                if (LocalConfService.conf == null)
                {
                    throw new Exception("Local conf is not initialized yet");
                }

                int port = LocalConfService.conf.config.gameServerPort;

                if (port <= 0)
                {
                    throw new Exception("No game server port configured for the current environment");
                }

                return port;
            }
        }

        /// <summary>
        /// Used as the URL scheme. DoRequest writes it before "://", so it must not contain the
        /// separator itself.
        /// </summary>
        public string GameServerProtocol
        {
            get
            {
                if (LocalConfService.conf == null)
                {
                    throw new Exception("Local conf is not initialized yet");
                }

                string protocol = LocalConfService.conf.config.gameServerProtocol;

                if (string.IsNullOrEmpty(protocol))
                {
                    throw new Exception("No game server protocol configured for the current environment");
                }

                return protocol;
            }
        }

        /// <summary>
        /// Filled once in Awake from PlayerPrefs, so the same value is read again on later launches
        /// while the stored string stays in place.
        /// </summary>
        public System.Guid AnonymousID
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays at the default empty Guid until an auth or admin-auth reply provides one. Several
        /// paths treat that empty value as "not authenticated": DoRequest leaves out the session
        /// header, SendAnalyticsBatch leaves the queues alone, the session events are not sent and
        /// push-token registration waits.
        /// </summary>
        public System.Guid SessionID
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by RegisterConfigVariant as soon as it is called, before the server has answered, so
        /// it changes even when that request later fails.
        /// </summary>
        public string CurrentConfigurationVariantID
        {
            get;
            private set;
        }

        /// <summary>
        /// Writing here sets both backing versions to the same value. This resets the change
        /// detection in DoRequest, where a response header raises OnNewConfVersionAvailable only
        /// when it differs from LastSeenConfigurationVersion.
        /// </summary>
        public string ConfigurationVersion
        {
            get
            {
                return CurrentConfigurationVersion;
            }

            set
            {
                CurrentConfigurationVersion = LastSeenConfigurationVersion = value;
            }
        }

        /// <summary>
        /// The version sent in the conf-version request header. It changes only through the
        /// ConfigurationVersion setter, not when the server announces a newer version.
        /// </summary>
        private string CurrentConfigurationVersion
        {
            get;
            set;
        }

        /// <summary>
        /// The newest version the server has reported. Example: after ConfigurationVersion = "5", a
        /// response carrying "6" raises the event once and stores "6". Further responses carrying
        /// "6" raise nothing, and requests keep sending "5" until the setter is called again.
        /// </summary>
        private string LastSeenConfigurationVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Optional. When it is null, requests carry no client-time or debug-offset header and
        /// queued telemetry takes its timestamp from DateTime.UtcNow.
        /// </summary>
        public TimeManager CurrentTimeManager
        {
            get;
            set;
        }

        /// <summary>
        /// A cooperative lock shared by every DoRequest call with holdLock true. It is set before
        /// the send and cleared as soon as the send returns, so such requests go out one at a time.
        /// Calls that pass false, such as the time query and the telemetry batch, ignore it
        /// completely.
        /// </summary>
        private bool requestInProgress;
        /// <summary>
        /// Replaced in Awake by the text of the "version" resource. DoRequest sends it in the
        /// client-version header only when it is non-empty, and GetVersion appends it after the
        /// environment.
        /// </summary>
        private string versionNumber = string.Empty;

        /// <summary>
        /// The minimum number of seconds of Time.time between two automatic flushes started from
        /// Update.
        /// </summary>
        private const float ANALYTICS_AND_TELEM_BATCH_TIME_SECS = 10;
        /// <summary>
        /// Starts at 0, so the first automatic flush happens on the first frame where Time.time
        /// reaches 10 seconds. Every SendAnalyticsBatch call resets it, including calls that send
        /// nothing because there is no session yet.
        /// </summary>
        private float lastAnalyticsAndTelemetrySendTime;

        public delegate void ConnectionErrorHandler();
        /// <summary>
        /// Each event starts with an empty delegate, so DoRequest can raise it without a null check
        /// even when nothing has subscribed.
        /// </summary>
        public event ConnectionErrorHandler OnConnectionErrorHandler = delegate {};

        public delegate void SessionExpiredHandler();
        /// <summary>
        /// Raised in place of the request's own error callback when the error body reports code
        /// 401.
        /// </summary>
        public event SessionExpiredHandler OnSessionExpiredHandler = delegate {};

        public delegate void ConfUpgradeRequiredHandler();
        /// <summary>
        /// Both upgrade events use this handler type. Each is raised for error code 412, and the
        /// two are told apart only by the message text. In either case the failing request's error
        /// callback is not called.
        /// </summary>
        public event ConfUpgradeRequiredHandler OnConfUpgradeRequiredHandler = delegate {};
        public event ConfUpgradeRequiredHandler OnClientUpgradeRequiredHandler = delegate {};

        public delegate void NewConfVersionAvailableHandler(string newVersion);
        /// <summary>
        /// Receives the new version string taken from the current-conf response header, after
        /// LastSeenConfigurationVersion has already been updated to it.
        /// </summary>
        public event NewConfVersionAvailableHandler OnNewConfVersionAvailable = delegate {};

        public delegate void QuestsUpdatesAvailableHandler(BaseResponse br);
        /// <summary>
        /// Raised before the request's success callback, and only for replies that derive from
        /// BaseResponse and have a non-empty updatedQuests list.
        /// </summary>
        public event QuestsUpdatesAvailableHandler OnQuestsUpdatesAvailable = delegate {}; // broadcast to listeners when quests could be refreshed

        /// <summary>
        /// A public field rather than an event, so any code that holds this object can replace it
        /// outright. DoRequest calls it with the reply's questInlineInventory list when that list
        /// is non-empty.
        /// </summary>
        public Action<List<InventoryInfo>> OnQuestInlineInventory = delegate(List<InventoryInfo> info) { };						// broadcast when you receive items from quests

        /// <summary>
        /// The error callback shape for every request: the HTTP status code as a string, plus the
        /// error body parsed as an ErrorResponse.
        /// </summary>
        public delegate void ErrorResponseHandler(string httpError, ErrorResponse errorResponse);

        const string MIME_TYPE_JSON = "application/json";

        const string REQ_HEADER_ACCEPT = "Accept";
        /// <summary>
        /// Custom request headers added in DoRequest. Each one is sent only when its source value
        /// is present: a session, a configuration version, a client version, a non-zero debug
        /// offset or a time manager.
        /// </summary>
        const string REQ_HEADER_SESSION = "X-PRIROVEX-Session";
        const string REQ_HEADER_CONF_VERSION = "X-PRIROVEX-Conf-Version";
        const string REQ_HEADER_CLIENT_VERSION = "X-PRIROVEX-Client-Version";
        const string REQ_HEADER_EVENT_DEBUG = "X-PRIROVEX-Event-Debug";
        const string REQ_HEADER_CLIENT_TIME = "X-PRIROVEX-Client-Request-Time";

        /// <summary>
        /// Read from each successful reply and compared with LastSeenConfigurationVersion to detect
        /// a newer configuration on the server.
        /// </summary>
        const string RESP_HEADER_CURRENT_CONF = "X-PRIROVEX-Current-Conf-Version";

        /// <summary>
        /// Exact message strings that, together with code 412 in the error body, pick an upgrade
        /// event instead of the error callback. Any other message with code 412 goes to the error
        /// callback.
        /// </summary>
        const string ERR_CONF_UPGRADE_REQUIRED = "CONFIGURATION_UPDATE_REQUIRED";
        const string ERR_CLIENT_UPGRADE_REQUIRED = "APP_VERSION_UPDATE_REQUIRED";

        /// <summary>
        /// A shared empty body. Passing it to DoRequest makes the call a POST even when there is
        /// nothing to send, while the overload without a body sends a GET.
        /// </summary>
        private static readonly NoResponseType NONE = new NoResponseType();

        private void Awake()
        {
            // Loads or creates the persistent anonymous ID before the JSON mapper setup below.
            LoadOrCreateAnonymousID();
            
            // Get the TextAsset of the version number
            TextAsset versionTextAsset = Resources.Load("version") as TextAsset;
            // Read once here. The same string is sent in the client-version header of every later
            // request and shown by GetVersion.
            versionNumber = versionTextAsset.text;
            
            // LitJson's JsonMapper is static, so these registrations apply to every ToObject and
            // ToJson call in the process, including those in DoRequest and MaybeCompressData. This
            // first one lets a JSON integer fill a long field.
            JsonMapper.RegisterImporter<int, long>(value => value);
            // A timestamp read as a long is turned into a DateTime by TimeManager's Java-timestamp
            // conversion. This is the inverse of the exporter registered below.
            JsonMapper.RegisterImporter<long, DateTime>(javaTime => TimeManager.JavaTimeStampToDateTime(javaTime));
            // Lets a field typed int arrive as a JSON string. int.Parse throws a FormatException
            // on text such as "abc", and that exception aborts the whole deserialization of the
            // reply.
            JsonMapper.RegisterImporter<string, int>(value => int.Parse(value));
            // The reverse case: a JSON number filling a string field becomes its decimal text, so
            // 42 becomes "42".
            JsonMapper.RegisterImporter<int, string>(value => value.ToString());
            // Outgoing DateTime values are written as Java timestamps. The one exception is
            // default(DateTime), which is written as JSON null so that an unset date is not sent
            // as a timestamp for year 1.
            JsonMapper.RegisterExporter<DateTime>((dateTime, writer) => {
                if (dateTime == default(DateTime)) {
                    writer.Write((string)null);
                } else {
                    writer.Write(TimeManager.DateTimeToJavaTimeStamp(dateTime));
                }
            });

            // Starts unlocked, so the first request that holds the lock can go ahead at once.
            requestInProgress = false;
        }

        /// <summary>
        /// Checks on every frame whether the batching interval has passed. Example: with the last
        /// flush at 12.0 seconds, the next one runs on the first frame at or after 22.0 seconds.
        /// </summary>
        private void Update()
        {
            if (Time.time - lastAnalyticsAndTelemetrySendTime >= ANALYTICS_AND_TELEM_BATCH_TIME_SECS)
            {
                SendAnalyticsBatch();
            }
        }

        /// <summary>
        /// Flushes when the app is paused, so queued events can still leave before the app stops
        /// running frames. Resuming (paused false) does nothing here; the timer in Update takes
        /// over again.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)   // Just going into App bg or no focus?
            {
                SendAnalyticsBatch();
            }
        }

        /// <summary>
        /// Sends queued analytics and telemetry as at most two bulk requests, one for each queue
        /// that has entries.
        /// </summary>
        private void SendAnalyticsBatch()
        {
            // The timer is reset before the session check, so without a session the queues stay
            // untouched and the next attempt is 10 seconds later instead of on every frame.
            lastAnalyticsAndTelemetrySendTime = Time.time;
            if (SessionID == default(Guid))
            {
                return;
            }

            // The queue is copied into a list and cleared before the request starts, so events
            // recorded while the batch is in flight go into the next batch. A failed batch is only
            // logged; its entries are not queued again.
            if (analyticsQueue.Count > 0)
            {
                List<AnalyticsRequest> requestList = new List<AnalyticsRequest>();
                requestList.AddRange(analyticsQueue);
                analyticsQueue.Clear();
                BulkAnalyticsRequest recordRequest = new BulkAnalyticsRequest() { requests = requestList };
                // Analytics use DoRequest's default holdLock, so this batch waits behind any
                // locked request already in flight.
                StartCoroutine(DoRecordAnalytics(recordRequest, delegate ()
                {
                    Debug.Log("Record analytics batch - OK");
                },
                               delegate (string httpErr, ErrorResponse err)
                               {
                                   Debug.LogWarningFormat("Failed to record analytics batch {0} {1}", httpErr, err);
                               }));
            }

            // Telemetry is batched the same way but sent without the lock; see DoLogTelemetry.
            if (telemetryQueue.Count > 0)
            {
                List<LogTelemetryRequest> requestList = new List<LogTelemetryRequest>();
                requestList.AddRange(telemetryQueue);
                telemetryQueue.Clear();
                BulkLogTelemetryRequest recordRequest = new BulkLogTelemetryRequest() { requests = requestList };
                StartCoroutine(DoLogTelemetry(recordRequest, delegate () {
                    Debug.Log("Record telemetry batch - OK");
                },
                               delegate (string httpErr, ErrorResponse err) {
                                   Debug.LogWarningFormat("Failed to record telemetry batch {0} {1}", httpErr, err);
                               }));
            }
        }

        /// <summary>
        /// Gives the environment, a space and the version text. While conf is still null, 0 takes
        /// the place of the environment.
        /// </summary>
        public string GetVersion()
        {
            return (LocalConfService.conf == null ? 0 : LocalConfService.conf.config.environment) + " " + versionNumber;
        }
        
        /// <summary>
        /// Reuses the GUID stored under a fixed PlayerPrefs key. A new one is created on the first
        /// launch, or whenever the stored string is empty.
        /// </summary>
        private void LoadOrCreateAnonymousID()
        {
            string anonIDString = PlayerPrefs.GetString("jalvabex.prirovex.monocle.server.AnonymousID");
            if (string.IsNullOrEmpty(anonIDString))
            {
                Debug.Log("[ServerManager] Generating new anonymous ID");
                anonIDString = Guid.NewGuid().ToString();
                // Stored right away so that a later launch reads the same ID back.
                PlayerPrefs.SetString("jalvabex.prirovex.monocle.server.AnonymousID", anonIDString);
            }
            Debug.Log(string.Format("[ServerManager] Anonymous ID is {0}", anonIDString));
            // new Guid throws a FormatException if the stored text is not a GUID, so a malformed
            // value in PlayerPrefs stops Awake at this point.
            AnonymousID = new Guid(anonIDString);
        }

        /// <summary>
        /// Builds the auth request with a new device-info object and the caller's language. DoAuth
        /// stores the reply's session ID before the caller's callback runs, so requests made inside
        /// that callback already carry the session header.
        /// </summary>
        public void Authenticate(List<AuthRequest.AuthRequestGroup> auths, string suggestedName, string language, Action<AuthResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AuthRequest authRequest = new AuthRequest
            {
                auths = auths,
                newPlayerSuggestedName = suggestedName,
                deviceInfo = new DeltaDNA.MonocleDdnaDeviceInfo(),
                language = language
            };

            StartCoroutine(DoAuth(authRequest, successCallback, errorCallback));
        }

        /// <summary>
        /// Wraps one credential in a single-item auths list and sends the auth type as the enum's
        /// name. Unlike Authenticate, a successful reply leaves SessionID unchanged.
        /// </summary>
        public void BindAccount(AuthRequest.AuthType authType, string authCredentials, string expectedID, Action<BindAccountResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AuthRequest authRequest = new AuthRequest
            {
                auths = new List<AuthRequest.AuthRequestGroup>{new AuthRequest.AuthRequestGroup{
                        authType = authType.ToString(),
                        credentials = authCredentials,
                        expectedUserID = expectedID
                    }}
            };

            StartCoroutine(DoBindAccount(authRequest, successCallback, errorCallback));
        }

        /// <summary>
        /// Posts the token and both account IDs to the rebind endpoint. As with BindAccount,
        /// SessionID is not touched by the reply.
        /// </summary>
        public void ReBindAccount(string rebindToken, string sourceAccountID, string targetAccountID, Action<BindAccountResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            ReBindAccountRequest req = new ReBindAccountRequest
            {
                reBindToken = rebindToken,
                sourceAccountID = sourceAccountID,
                targetAccountID = targetAccountID
            };

            StartCoroutine(DoReBindAccount(req, successCallback, errorCallback));
        }

        /// <summary>
        /// Sends only when both a session and a configuration version exist. Otherwise it logs and
        /// returns without calling either callback, so a caller that waits for one will not hear
        /// back.
        /// </summary>
        public void RecordSessionResumed(Action successCallback, ErrorResponseHandler errorCallback)
        {
            if (SessionID != default(Guid) && ConfigurationVersion != null)
            {
                StartCoroutine(DoRecordSessionResumed(successCallback, errorCallback));
            }
            else
            {
                Debug.Log("Won't send session resumed event because the client has not authenticated yet");
            }
        }

        /// <summary>
        /// Uses the same guard as RecordSessionResumed. The request carries the current screen
        /// name, the seconds spent loading and the session length in seconds.
        /// </summary>
        public void RecordSessionEnded(string currentView, int elapsedSeconds, long sessionDurationSeconds, Action successCallback, ErrorResponseHandler errorCallback)
        {
            if (SessionID != default(Guid) && ConfigurationVersion != null)
            {
                StartCoroutine(DoRecordSessionEnded(new SessionEndRequest
                    {
                        currentScreen = currentView,
                        elapsedLoadingSeconds = elapsedSeconds,
                        sessionDurationSeconds = sessionDurationSeconds
                    }, successCallback, errorCallback));
            }
            else
            {
                Debug.Log("Won't send session ended event because the client has not authenticated yet");
            }
        }

        /// <summary>
        /// A GET to the configuration endpoint. It does not change ConfigurationVersion; that
        /// changes only through the property setter.
        /// </summary>
        public void GetCurrentConfiguration(Action<GetConfigurationResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetConfiguration(successCallback, errorCallback));
        }

        public void GetPlayer(Action<GetPlayerResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetPlayer(successCallback, errorCallback));
        }

        /// <summary>
        /// The player ID is escaped into the URL path. A null ID makes Uri.EscapeDataString throw
        /// inside the coroutine, before any request is built.
        /// </summary>
        public void GetOtherPlayer(string playerID, Action<GetOtherPlayerResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetOtherPlayer(playerID, successCallback, errorCallback));
        }

        /// <summary>
        /// Like GetOtherPlayer but under the profile path; the ID is escaped the same way.
        /// </summary>
        public void GetPlayerProfile(string playerID, Action<PlayerProfileResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetPlayerProfile(playerID, successCallback, errorCallback));
        }

        /// <summary>
        /// The partial name is escaped into the query string, and resultsOffset is passed through
        /// unchanged so callers can page through the matches.
        /// </summary>
        public void SearchForPlayersByName(string partialName, int resultsOffset, Action<PlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoSearchForPlayersByName(partialName, resultsOffset, successCallback, errorCallback));
        }

        /// <summary>
        /// Looks players up by friend code; the code is escaped into the query string.
        /// </summary>
        public void SearchForPlayersByFriendCode(string friendCode, Action<PlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoSearchForPlayersByFriendCode(friendCode, successCallback, errorCallback));
        }

        /// <summary>
        /// Sends an UpdatePlayerRequest with only the name set. UpdatePlayerLanguage posts to the
        /// same endpoint with only the language set.
        /// </summary>
        public void UpdatePlayerName(string newName, Action successCallback, ErrorResponseHandler errorCallback)
        {
            UpdatePlayerRequest req = new UpdatePlayerRequest
            {
                name = newName
            };

            StartCoroutine(DoUpdatePlayer(req, successCallback, errorCallback));
        }

        public void UpdatePlayerLanguage(string newLanguage, Action successCallback, ErrorResponseHandler errorCallback)
        {
            UpdatePlayerRequest req = new UpdatePlayerRequest
            {
                language = newLanguage
            };

            StartCoroutine(DoUpdatePlayer(req, successCallback, errorCallback));
        }

        /// <summary>
        /// Registers a store variant. Unlike RegisterConfigVariant, it records nothing locally.
        /// </summary>
        public void RegisterStoreVariant(string variantID, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRegisterVariant("store", variantID, successCallback, errorCallback));
        }

        /// <summary>
        /// Stores the variant ID before the request is sent, so CurrentConfigurationVariantID
        /// changes even if the server rejects the variant.
        /// </summary>
        public void RegisterConfigVariant(string variantID, Action successCallback, ErrorResponseHandler errorCallback)
        {
            CurrentConfigurationVariantID = variantID;

            StartCoroutine(DoRegisterVariant("config", variantID, successCallback, errorCallback));
        }

        /// <summary>
        /// Returns at once. The coroutine it starts waits until a session exists before sending the
        /// token.
        /// </summary>
        public void RegisterApplePushToken(string token, bool isSandboxToken, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRegisterApplePushToken(token, isSandboxToken, successCallback, errorCallback));
        }

        /// <summary>
        /// Same waiting behaviour as the Apple call, but with no sandbox flag in the query.
        /// </summary>
        public void RegisterGooglePushToken(string token, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRegisterGooglePushToken(token, successCallback, errorCallback));
        }

        /// <summary>
        /// Reads the client clock as a Java timestamp when this method is called, not when the
        /// request is actually sent. DoGetTime sends it without the lock, so a pending locked
        /// request does not delay it.
        /// </summary>
        public void GetTime(Action<GetTimeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            long clientTime = TimeManager.DateTimeToJavaTimeStamp(DateTime.UtcNow);
            StartCoroutine(DoGetTime(clientTime, successCallback, errorCallback));
        }

        /// <summary>
        /// Forwards the store receipt together with the ISO currency code and the localized price
        /// string, unchanged.
        /// </summary>
        public void ProcessInAppPurchase(InAppPurchaseRequest.IapStoreType storeType, string receiptData, string isoCurrencyCode, string localizedPrice, Action<InAppPurchaseResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            InAppPurchaseRequest request = new InAppPurchaseRequest
            {
                receiptData = receiptData,
                storeType = storeType,
                isoCurrencyCode = isoCurrencyCode,
                localizedPrice = localizedPrice
            };

            StartCoroutine(DoProcessInAppPurchase(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Buys from the main store with the chosen currency; the shipment-store purchase reuses
        /// the same request type.
        /// </summary>
        public void BuyItem(string itemID, string purchaseCurrency, Action<PurchaseResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            PurchaseRequest request = new PurchaseRequest
            {
                itemID = itemID,
                purchaseCurrency = purchaseCurrency
            };

            StartCoroutine(DoBuyItem(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Only the card definition ID is sent; the reply type covers both unlocking and evolving.
        /// </summary>
        public void UnlockOrEvolveCard(string cardDefID, Action<UnlockCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            UnlockCardRequest request = new UnlockCardRequest
            {
                cardDefID = cardDefID
            };

            StartCoroutine(DoUnlockOrEvolveCard(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Shares the endpoint and request type with CraftEquipment. This variant also names the
        /// card and the slot index that the crafted item should be equipped into.
        /// </summary>
        public void CraftAndEquipEquipment(string equipmentItemName, string equipToCardDefID, int equipToSlotIndex, Action<CraftEquipmentResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            CraftEquipmentRequest request = new CraftEquipmentRequest
            {
                equipmentItemName = equipmentItemName,
                equipToCardDefID = equipToCardDefID,
                equipToSlotIndex = equipToSlotIndex
            };

            StartCoroutine(DoCraftEquipment(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Sends only the item name and leaves the equip fields unset in the request.
        /// </summary>
        public void CraftEquipment(string equipmentItemName, Action<CraftEquipmentResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            CraftEquipmentRequest request = new CraftEquipmentRequest
            {
                equipmentItemName = equipmentItemName
            };

            StartCoroutine(DoCraftEquipment(request, successCallback, errorCallback));
        }

        /// <summary>
        /// The store ID is escaped into the path of a GET; GetShipmentStores fetches the whole
        /// collection.
        /// </summary>
        public void GetShipmentStore(string storeID, Action<GetShipmentStoreResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetShipmentStore(storeID, successCallback, errorCallback));
        }

        public void GetShipmentStores(Action<GetShipmentStoresResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetShipmentStores(successCallback, errorCallback));
        }

        /// <summary>
        /// The store ID goes into the URL path, while the refresh currency and the store version
        /// the client currently holds go into the body.
        /// </summary>
        public void RefreshShipmentStore(string storeID, string refreshCurrency, long storeVersion, Action<RefreshShipmentStoreResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            RefreshShipmentStoreRequest request = new RefreshShipmentStoreRequest
            {
                purchaseCurrency = refreshCurrency,
                storeVersion = storeVersion
            };

            StartCoroutine(DoRefreshShipmentStore(storeID, request, successCallback, errorCallback));
        }

        /// <summary>
        /// Uses the same PurchaseRequest shape as BuyItem, but posts it under the given shipment
        /// store's path.
        /// </summary>
        public void BuyShipmentStoreItem(string storeID, string itemID, string purchaseCurrency, Action<PurchaseResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            PurchaseRequest request = new PurchaseRequest
            {
                itemID = itemID,
                purchaseCurrency = purchaseCurrency
            };

            StartCoroutine(DoBuyShipmentStoreItem(storeID, request, successCallback, errorCallback));
        }

        /// <summary>
        /// trainingItemsToApply maps item names to counts and is sent unchanged as
        /// trainingItemsToUse.
        /// </summary>
        public void TrainCard(string cardDefID, Dictionary<string, int> trainingItemsToApply, Action<TrainCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            TrainCardRequest request = new TrainCardRequest
            {
                cardDefID = cardDefID,
                trainingItemsToUse = trainingItemsToApply
            };

            StartCoroutine(DoTrainCard(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Reuses TrainCardResponse as its reply type but posts to the skills endpoint with the
        /// card and skill IDs.
        /// </summary>
        public void LevelSkill(string cardDefID, string skillID, Action<TrainCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            LevelSkillRequest request = new LevelSkillRequest
            {
                cardDefID = cardDefID,
                skillID = skillID
            };
            
            StartCoroutine(DoLevelSkill(request, successCallback, errorCallback));
        }

        /// <summary>
        /// The card ID goes into the URL path, and only the slot index travels in the body.
        /// </summary>
        public void EquipEquipmentToCard(string cardDefID, int equipmentSlotIndex, Action<EquipEquipmentResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            EquipEquipmentRequest request = new EquipEquipmentRequest
            {
                slotIndex = equipmentSlotIndex
            };

            StartCoroutine(DoEquipEquipmentToCard(cardDefID, request, successCallback, errorCallback));
        }

        /// <summary>
        /// A POST with an empty body. The card ID is the only input and it travels in the path.
        /// </summary>
        public void IncreaseCardEquipmentLevel(string cardDefID, Action<IncreaseEquipmentLevelResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoIncreaseCardEquipmentLevel(cardDefID, successCallback, errorCallback));
        }

        /// <summary>
        /// A POST with no input at all; the reply reports the level-up result.
        /// </summary>
        public void LevelUpPlayer(Action<LevelUpResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoLevelUpPlayer(successCallback, errorCallback));
        }

        /// <summary>
        /// A GET with the mission ID in the query string.
        /// </summary>
        public void BorrowCard(string missionID, Action<BorrowCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoBorrowCard(missionID, successCallback, errorCallback));
        }

        /// <summary>
        /// Sends the borrow-card type together with the name of the currency to charge for the
        /// reset.
        /// </summary>
        public void ResetBorrowCards(BorrowCardType type, string costCurrency, Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            ResetBorrowCardsRequest request = new ResetBorrowCardsRequest
            {
                borrowCardType = type,
                costCurrencyName = costCurrency
            };

            StartCoroutine(DoResetBorrowCards(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Turns the optional borrowed card into three nullable fields. With borrowed null, all
        /// three stay null. With a borrowed card whose player is null, the type and card ID are
        /// sent and only the player ID is null.
        /// </summary>
        public void StartMission(string missionID, List<string> cards, BorrowCardInfo borrowed, Action<StartMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            BorrowCardType? borrowedType = null;
            if (borrowed != null)
            {
                borrowedType = borrowed.borrowCardType;
            }

            StartMissionRequest request = new StartMissionRequest
            {
                missionID = missionID,
                cards = cards,
                borrowedCardType = borrowedType,
                borrowedCardID = borrowed == null ? null : borrowed.card.cardID,
                borrowedCardPlayerID = borrowed == null || borrowed.player == null ? null : borrowed.player.id
            };

            StartCoroutine(DoStartMissionRequest(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Packs the battle result into one request: stars, the last wave reached, the seed, the
        /// duration in seconds, the combat log, and a flag that marks a debugged battle.
        /// </summary>
        public void EndMission(string missionID, long seed, int stars, int lastWave, long battleTimeSeconds, CombatResultsLogInfo logInfo, bool isDebugged, Action<CompleteMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            CompleteMissionRequest request = new CompleteMissionRequest
            {
                missionID = missionID,
                seed = seed,
                stars = stars,
                lastWave = lastWave,
                battleTimeSeconds = battleTimeSeconds,
                battleLog = logInfo,
                debuggedBattle = isDebugged
            };

            StartCoroutine(DoEndMission(request, successCallback, errorCallback));
        }

        /// <summary>
        /// times goes into the query string of a POST with an empty body; the mission ID is escaped
        /// beside it.
        /// </summary>
        public void AutoCompleteMission(string missionID, int times, Action<CompleteMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAutoCompleteMission(missionID, times, successCallback, errorCallback));
        }

        /// <summary>
        /// A GET of the player's inbox.
        /// </summary>
        public void GetInboxItems(Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetInboxItems(successCallback, errorCallback));
        }

        /// <summary>
        /// Wraps the single ID in a one-element list, because the request type carries a list of
        /// IDs.
        /// </summary>
        public void ClaimInboxItem(string itemID, Action<ClaimInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            List<string> idList = new List<string>();
            idList.Add(itemID);

            ClaimInboxItemsRequest request = new ClaimInboxItemsRequest
            {
                inboxItemIds = idList
            };

            StartCoroutine(DoClaimInboxItem(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Unlike claiming, discarding sends a single ID field instead of a list.
        /// </summary>
        public void DiscardInboxItem(string itemID, Action<DiscardInboxItemResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            DiscardInboxItemRequest request = new DiscardInboxItemRequest
            {
                inboxItemID = itemID
            };

            StartCoroutine(DoDiscardInboxItem(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Fetches a guild by ID; the ID is escaped into the path.
        /// </summary>
        public void GetGuild(string guildID, Action<GetGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetGuild(guildID, successCallback, errorCallback));
        }

        /// <summary>
        /// Calls the overload of DoGetGuild that takes no ID, which requests the bare guilds path.
        /// </summary>
        public void GetCurrentGuild(Action<GetGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetGuild(successCallback, errorCallback));
        }

        /// <summary>
        /// Escapes the partial name and passes resultsOffset for paging, the same way as the player
        /// name search.
        /// </summary>
        public void SearchForGuildsByName(string partialName, int resultsOffset, Action<GetAvailableGuildsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoSearchForGuildsByName(partialName, resultsOffset, successCallback, errorCallback));
        }

        public void GetAvailableGuilds(Action<GetAvailableGuildsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetAvailableGuilds(successCallback, errorCallback));
        }

        /// <summary>
        /// Posts a new guild with name, motto and access type to the same path that GetCurrentGuild
        /// reads with a GET.
        /// </summary>
        public void CreateGuild(string name, string motto, GuildAccessType accessType, Action<CreateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            CreateGuildRequest request = new CreateGuildRequest
            {
                name = name,
                motto = motto,
                accessType = accessType
            };

            StartCoroutine(DoCreateGuild(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Throws synchronously, before any coroutine starts, when name and motto are both null or
        /// empty and no access type is given. It reuses CreateGuildRequest; without an access type,
        /// that field keeps whatever value the request type starts with.
        /// </summary>
        public void UpdateGuild(string name, string motto, GuildAccessType? accessType, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(motto) && !accessType.HasValue)
            {
                throw new Exception("Must update something about the guild.");
            }
            
            CreateGuildRequest request = new CreateGuildRequest
            {
                name = name,
                motto = motto
            };
            if (accessType.HasValue)
            {
                request.accessType = accessType.Value;
            }

            StartCoroutine(DoUpdateGuild(request, successCallback, errorCallback));
        }

        /// <summary>
        /// This and the following guild membership calls are POSTs with the empty NONE body. The
        /// guild or player they act on is escaped into the URL path.
        /// </summary>
        public void JoinGuild(string guildID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoJoinGuild(guildID, successCallback, errorCallback));
        }

        public void LeaveGuild(Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoLeaveGuild(successCallback, errorCallback));
        }

        public void DisbandGuild(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDisbandGuild(successCallback, errorCallback));
        }

        public void KickMemberFromGuild(string memberPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoKickMemberFromGuild(memberPlayerID, successCallback, errorCallback));
        }

        public void PromoteGuildMember(string memberPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoPromoteGuildMember(memberPlayerID, successCallback, errorCallback));
        }

        public void DemoteGuildMember(string memberPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDemoteGuildMember(memberPlayerID, successCallback, errorCallback));
        }

        public void TransferGuildOwnership(string newOwnerPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoTransferGuildOwnership(newOwnerPlayerID, successCallback, errorCallback));
        }

        public void InvitePlayerToGuild(string inviteePlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoInvitePlayerToGuild(inviteePlayerID, successCallback, errorCallback));
        }

        public void RevokeGuildInvitation(string inviteePlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRevokeGuildInvitation(inviteePlayerID, successCallback, errorCallback));
        }

        /// <summary>
        /// The overall guild leaderboard is a GET of a fixed path; the members leaderboard below is
        /// scoped to a guild ID in the path.
        /// </summary>
        public void GetGuildsLeaderboard(Action<GetGuildsLeaderboardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetGuildsLeaderboard(successCallback, errorCallback));
        }

        public void GetGuildMembersLeaderboard(string guildID, Action<GetGuildMemberLeaderboardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetGuildMembersLeaderboard(guildID, successCallback, errorCallback));
        }

        public void RequestToJoinGuild(string guildID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRequestToJoinGuild(guildID, successCallback, errorCallback));
        }

        public void RescindRequestToJoinGuild(string guildID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRescindRequestToJoinGuild(guildID, successCallback, errorCallback));
        }

        public void ApproveRequestToJoinGuild(string requestingPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoApproveRequestToJoinGuild(requestingPlayerID, successCallback, errorCallback));
        }

        public void RejectRequestToJoinGuild(string requestingPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRejectRequestToJoinGuild(requestingPlayerID, successCallback, errorCallback));
        }

        /// <summary>
        /// GetQuests fetches the list. Quest changes also arrive with other responses through
        /// OnQuestsUpdatesAvailable.
        /// </summary>
        public void GetQuests(Action<GetQuestsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetQuests(successCallback, errorCallback));
        }

        /// <summary>
        /// The quest ID is escaped into the claim path of a POST with an empty body.
        /// </summary>
        public void ClaimQuest(string questID, Action<ClaimQuestResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoClaimQuest(questID, successCallback, errorCallback));
        }

        /// <summary>
        /// The island PvP calls reuse the generic PvP coroutines with "islands" as the API root.
        /// Registration therefore posts to islands/registrations instead of pvp/registrations.
        /// </summary>
        public void RegisterForIslandPvP(Action<RegisterForPvpResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoRegisterForPvP(successCallback, errorCallback, "islands"));
        }

        public void GetCurrentIslandPvpLeaderboardState(Action<GetCurrentPvpLeaderboardStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetCurrentPvpLeaderboardState(successCallback, errorCallback, "islands"));
        }

        public void GetIslandPvpOpponents(Action<GetPvpOpponentsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetPvpOpponents(successCallback, errorCallback, "islands"));
        }

        /// <summary>
        /// Sends the opponent, the squad's card IDs and both ranks as the client knows them when
        /// the battle starts.
        /// </summary>
        public void StartIslandPvpBattle(string opponentID, List<string> squadCardDefIds, long playerCurrentRank, long opponentCurrentRank, Action<StartPvpBattleResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartPvpBattleRequest request = new StartPvpBattleRequest()
            {
                opponentID = opponentID,
                cards = squadCardDefIds,
                playerRank = playerCurrentRank,
                opponentRank = opponentCurrentRank
            };
            StartCoroutine(DoStartPvpBattle(request, successCallback, errorCallback, "islands"));
        }

        /// <summary>
        /// Carries the same kind of result data as EndMission, keyed by opponent instead of mission
        /// and without a wave count.
        /// </summary>
        public void CompleteIslandPvpBattle(string opponentID, int stars, long seed, long battleTimeSeconds, CombatResultsLogInfo logInfo, bool isDebugged, Action<CompletePvpBattleResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            CompletePvpBattleRequest request = new CompletePvpBattleRequest
            {
                opponentID = opponentID,
                stars = stars,
                seed = seed,
                battleTimeSeconds = battleTimeSeconds,
                battleLog = logInfo,
                debuggedBattle = isDebugged
            };

            StartCoroutine(DoCompletePvpBattle(request, successCallback, errorCallback, "islands"));
        }

        /// <summary>
        /// These island-only calls use fixed paths and do not go through the apiRoot parameter.
        /// </summary>
        public void GetPvpWinDefendStatus(Action<PvPWinDefendStatusResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetIslandPvpWinDefendStatus(successCallback, errorCallback));
        }

        public void GetIslandPvpRewardsState(Action<GetIslandPvpRewardsStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetIslandPvpRewardsState(successCallback, errorCallback));
        }

        public void ClaimIslandPvpRewards(Action<ClaimIslandPvpRewardsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoClaimIslandPvpRewards(successCallback, errorCallback));
        }

        public void PromoteIslandPvpPlayer(Action<RegisterForPvpResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoPromoteIslandPvpPlayer(successCallback, errorCallback));
        }

        public void GetIslandPvpTrophyLeaderboard(Action<GetIslandPvpTrophyLeaderboardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetIslandPvpTrophyLeaderboard(successCallback, errorCallback));
        }

        public void GetIslandPvpActivityLog(Action<GetPvpActivityLogResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoGetIslandPvpActivityLog(successCallback, errorCallback));
        }

        /// <summary>
        /// The hurry and reset calls both post an empty body to the player's pvp subpaths and
        /// report the resulting inventory change.
        /// </summary>
        public void HurryPvPAttemptRegeneration(Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoHurryPvpAttemptRegeneration(successCallback, errorCallback));
        }

        public void ResetPvPAttempts(Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoResetPvpAttempts(successCallback, errorCallback));
        }

        /// <summary>
        /// The mission ID is escaped into the query string; the reply reports an inventory change.
        /// </summary>
        public void ResetMissionAttempts(string missionID, Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoResetMissionAttempts(missionID, successCallback, errorCallback));
        }

        /// <summary>
        /// Queues the entry instead of sending it; SendAnalyticsBatch later posts all queued
        /// entries in one request. The timestamp comes from CurrentTimeManager's time when a
        /// manager is assigned, otherwise from DateTime.UtcNow.
        /// </summary>
        public void LogTelemetry(LogTelemetryRequest.TelemetryLevel level, Dictionary<string, object> data, Action successCallback, ErrorResponseHandler errorCallback)
        {
            LogTelemetryRequest request = new LogTelemetryRequest
            {
                level = level,
                data = data,
                eventTimestamp = CurrentTimeManager == null ? DateTime.UtcNow : CurrentTimeManager.time
            };

            telemetryQueue.Enqueue(request);
        }

        /// <summary>
        /// Starts an onboarding phase with the chosen variant. MarkFtueStepCompleted then reports
        /// steps inside that phase by name.
        /// </summary>
        public void InitializeFtuePhase(string phaseName, string variant, Action<UpdateFtueProgressResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            InitializeFtuePhaseRequest request = new InitializeFtuePhaseRequest
            {
                phaseName = phaseName,
                variant = variant
            };

            StartCoroutine(DoInitializeFtuePhase(request, successCallback, errorCallback));
        }

        public void MarkFtueStepCompleted(string phaseName, string stepName, Action<UpdateFtueProgressResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            CompleteFtueStepRequest request = new CompleteFtueStepRequest
            {
                phaseName = phaseName,
                stepName = stepName
            };

            StartCoroutine(DoCompleteFtueStepRequest(request, successCallback, errorCallback));
        }

        /// <summary>
        /// A POST with an empty body; the reply lists the rewards granted.
        /// </summary>
        public void ClaimDailyRewards(Action<ClaimDailyRewardsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoClaimDailyRewards(successCallback, errorCallback));
        }

        /// <summary>
        /// Filled by RecordAnalytics and LogTelemetry and emptied only by SendAnalyticsBatch.
        /// Entries stay here for as long as no session exists.
        /// </summary>
        private Queue<AnalyticsRequest> analyticsQueue = new Queue<AnalyticsRequest>();
        private Queue<LogTelemetryRequest> telemetryQueue = new Queue<LogTelemetryRequest>();

        /// <summary>
        /// Queues the event with the caller's own timestamp, unlike LogTelemetry, which picks its
        /// timestamp itself. Nothing is sent before the next batch flush.
        /// </summary>
        public void RecordAnalytics(string eventName, DateTime eventTime, List<object> properties, Action successCallback, ErrorResponseHandler errorCallback)
        {
            AnalyticsRequest request = new AnalyticsRequest
            {
                eventName = eventName,
                properties = properties,
                eventTime = eventTime
            };

            analyticsQueue.Enqueue(request);
        }

        /// <summary>
        /// A plain GET of the mainMenu path. As with other replies, quest fields in a BaseResponse
        /// raise the quest events before the callback.
        /// </summary>
        public void PollForMainMenu(Action<MainMenuResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoPollForMainMenu(successCallback, errorCallback));
        }

        /// <summary>
        /// Title, body and sender are passed as localization keys, each with an empty parameter
        /// list. durationHours may be null; isGlobal decides whether the item is global or
        /// personal.
        /// </summary>
        public void DebugCreateInboxItem(string title, string body, string sender, List<InventoryInfo> attachments, List<string> cardAttachments, int? durationHours, bool isGlobal, Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            DebugCreateInboxItemRequest request = new DebugCreateInboxItemRequest
            {
                item = new InboxItemInfo
                {
                    attachments = attachments,
                    cardAttachments = cardAttachments,
                    bodyTextLocKey = body,
                    bodyTextLocParams = new List<string>(),
                    titleTextLocKey = title,
                    titleTextLocParams = new List<string>(),
                    senderLocKey = sender,
                    senderLocParams = new List<string>()
                },
                isGlobalItem = isGlobal,
                durationHours = durationHours
            };

            StartCoroutine(DoDebugCreateInboxItem(request, successCallback, errorCallback));
        }

        public void DebugAddMissionCurrencies(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugAddMissionCurrencies(successCallback, errorCallback));
        }

        public void DebugRemoveMissionAttempts(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugRemoveMissionAttempts(successCallback, errorCallback));
        }

        /// <summary>
        /// Currency name and delta go into the query string; a negative delta is passed through
        /// unchanged.
        /// </summary>
        public void DebugAddCurrency(string currency, int delta, Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugAddCurrency(currency, delta, successCallback, errorCallback));
        }

        public void DebugUnlinkAccount(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugUnlinkAccount(successCallback, errorCallback));
        }

        /// <summary>
        /// Sends the auth type's enum name in the path to unlink only that account type. The other
        /// overload unlinks without naming a type.
        /// </summary>
        public void DebugUnlinkAccount(jalvabex.prirovex.monocle.server.Requests.AuthRequest.AuthType authType, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugUnlinkAccount(authType.ToString(), successCallback, errorCallback));
        }

        public void DebugTestRNG(Action<TestRNGResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugTestRNG(successCallback, errorCallback));
        }

        public void DebugSetQuestState(QuestProgressInfo questState, Action<GetQuestsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugSetQuestState(questState, successCallback, errorCallback));
        }

        public void DebugAddCard(string card, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugAddCard(card, successCallback, errorCallback));
        }

        public void DebugRemoveCard(string card, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugRemoveCard(card, successCallback, errorCallback));
        }

        /// <summary>
        /// Wraps the card list in a request object and posts it to the card update endpoint.
        /// </summary>
        public void DebugSetCardState(List<CardInfo> cards, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugSetCardState(new DebugSetCardStateRequest { cards = cards }, successCallback, errorCallback));
        }

        public void DebugCompleteAllMissions(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugCompleteAllMissions(successCallback, errorCallback));
        }
        /// <summary>
        /// The timestamp and leaderboard rank go into the query string; the timestamp is converted
        /// in DoDebugPopulateIslandPvpActivity.
        /// </summary>
        public void DebugPopulateIslandPvpActivity(DateTime moveTimestamp, long lbRank, Action<GetIslandPvpRewardsStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugPopulateIslandPvpActivity( moveTimestamp, lbRank, successCallback, errorCallback));
        }

        public void DebugSetIslandPvpActivity(long targetCurrencyAmount, Action<GetIslandPvpRewardsStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugSetIslandPvpActivity(targetCurrencyAmount, successCallback, errorCallback));
        }

        public void DebugPopulatePvpIsland(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugPopulatePvpIsland(successCallback, errorCallback));
        }

        /// <summary>
        /// Takes only an error callback, because the endpoint is expected to fail. A successful
        /// reply is logged as an error instead.
        /// </summary>
        public void DebugCauseServerError(ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugCauseServerError(errorCallback));
        }

        public void DebugFillGuild(Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugFillGuild(successCallback, errorCallback));
        }

        /// <summary>
        /// Forwards a server token for the reset; DoDebugResetGoogleAchievements escapes it into
        /// the query string.
        /// </summary>
        public void DebugResetGoogleAchievements(string gpgsAuthCreds, Action successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugResetGoogleAchievements(gpgsAuthCreds, successCallback, errorCallback));
        }

        public void DebugGetConfigVariants(Action<DebugGetVariantsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoDebugGetConfigVariants(successCallback, errorCallback));
        }

        /// <summary>
        /// On success the admin session ID replaces SessionID, so all later requests run under that
        /// session.
        /// </summary>
        public void AdminAuthenticate(string name, string authCredentials, Action<AdminAuthResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AdminAuthRequest authRequest = new AdminAuthRequest
            {
                adminUserName = name,
                authCredentials = authCredentials
            };

            StartCoroutine(DoAdminAuthenticate(authRequest, successCallback, errorCallback));
        }

        /// <summary>
        /// Also replaces SessionID from the reply, but returns a normal AuthResponse.
        /// </summary>
        public void AdminForceCreate(string name, string authCredentials, Action<AuthResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AdminAuthRequest authRequest = new AdminAuthRequest
            {
                adminUserName = name,
                authCredentials = authCredentials
            };

            StartCoroutine(DoAdminForceCreate(authRequest, successCallback, errorCallback));
        }

        public void AdminGetGuildsByName(string name, Action<AdminGuildSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetGuildsByName(name, successCallback, errorCallback));
        }

        public void AdminResetGuildName(string id, Action<AdminGuildSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminResetGuildName(id, successCallback, errorCallback));
        }

        public void AdminResetGuildMotto(string id, Action<AdminGuildSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminResetGuildMotto(id, successCallback, errorCallback));
        }

        public void AdminGetPlayersByName(string name, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetPlayersByName(name, successCallback, errorCallback));
        }

        public void AdminGetPlayersByFriendCode(string code, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetPlayersByFriendCode(code, successCallback, errorCallback));
        }

        public void AdminGetPlayersByAccountID(string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetPlayersByAccountID(id, successCallback, errorCallback));
        }

        /// <summary>
        /// Both overloads query the same path, one with a provider name and one without it.
        /// </summary>
        public void AdminGetPlayersByExternalID(string providerName, string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetPlayersByExternalID(providerName, id, successCallback, errorCallback));
        }

        public void AdminGetPlayersByExternalID(string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetPlayersByExternalID(id, successCallback, errorCallback));
        }

        /// <summary>
        /// Player ID, currency and delta go into the query string of a POST with an empty body.
        /// </summary>
        public void AdminAdjustPlayerInventory(string id, string currency, int delta, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminAdjustPlayerInventory(id, currency, delta, successCallback, errorCallback));
        }

        public void AdminResetPlayerName(string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminResetPlayerName(id, successCallback, errorCallback));
        }

        /// <summary>
        /// Sets only the player ID. AdminUnlinkExternalID posts to the same endpoint and also fills
        /// in the provider and ID value, and those fields are how the two requests differ.
        /// </summary>
        public void AdminUnlinkAllExternalIDs(string playerID, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AdminUnlinkRequest request = new AdminUnlinkRequest
            {
                playerID = playerID
            };
            StartCoroutine(DoAdminUnlinkAllExternalIDs(request, successCallback, errorCallback));
        }

        public void AdminUnlinkExternalID(string playerID, string provider, string idValue, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AdminUnlinkRequest request = new AdminUnlinkRequest
            {
                playerID = playerID,
                externalProvider = provider,
                idValue = idValue
            };
            StartCoroutine(DoAdminUnlinkExternalID(request, successCallback, errorCallback));
        }

        public void AdminForceMissionProgress(string playerID, string missionID, Action<CompleteMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminForceMissionProgress( playerID, missionID, successCallback, errorCallback));
        }

        /// <summary>
        /// An empty sender or title falls back to fixed admin localization keys, while the message
        /// body is used as given. Each item-name and quantity pair becomes one attachment, so
        /// {gold: 100} becomes one InventoryInfo with quantity 100. A null items dictionary makes
        /// ToList throw before any request starts.
        /// </summary>
        public void AdminSendInboxItem(List<string> playerIDs, string message, string title, string sender, bool global, int durationHours, Dictionary<string, int> items, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AdminCreateInboxItemRequest request = new AdminCreateInboxItemRequest
            {
                playerIDs = playerIDs,
                isGlobalItem = global,
                durationHours = durationHours,
                item = new InboxItemInfo
                {
                    senderLocKey = string.IsNullOrEmpty(sender) ? "kLang_Admin.InboxSender" : sender,
                    titleTextLocKey = string.IsNullOrEmpty(title) ? "kLang_Admin.InboxGenericMessage" : title,
                    bodyTextLocKey = message,
                    attachments = items.ToList().Select(kvp => new InventoryInfo
                    {
                        itemName = kvp.Key,
                        itemQuantity = kvp.Value
                    }).ToList()
                }
            };

            StartCoroutine(DoAdminSendInboxMessage(request, successCallback, errorCallback));
        }

        public void AdminGetPlayerInboxItems(string playerID, Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetPlayerInboxItems(playerID, successCallback, errorCallback));
        }

        /// <summary>
        /// Both IDs are escaped into the query string; the reply is parsed as a single
        /// AdminPlayerInfo.
        /// </summary>
        public void AdminDeletePersonalInboxItem(string playerID, string inboxID, Action<AdminPlayerInfo> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminDeletePersonalInboxItem(playerID,inboxID,  successCallback, errorCallback));
        }

        public void AdminGetGlobalInboxItems(Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            StartCoroutine(DoAdminGetGlobalInboxItems(successCallback, errorCallback));
        }

        /// <summary>
        /// expectedCurrentBanStatus tells the server, for each player key, which ban status the
        /// caller believes that player has.
        /// </summary>
        public void AdminToggleBan(Dictionary<string, bool> currentBanStatus, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            AdminToggleBanRequest request =new AdminToggleBanRequest
            {
                expectedCurrentBanStatus = currentBanStatus
            };

            StartCoroutine(DoAdminToggleBan(request, successCallback, errorCallback));
        }

        /// <summary>
        /// Passes holdLock explicitly as true. The session is replaced only when the reply includes
        /// a sessionID.
        /// </summary>
        IEnumerator DoAuth(AuthRequest authRequest, Action<AuthResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("auth", authRequest, delegate (AuthResponse authData)
            {
                if (authData.sessionID != null)
                {
                    // new Guid throws if the text is not a GUID, and in that case the caller's
                    // success callback is not reached.
                    SessionID = new Guid(authData.sessionID);
                }

                successCallback(authData);
            }, errorCallback, true);
        }

        /// <summary>
        /// Plain pass-throughs like this one send the request object as a POST body and hand the
        /// typed reply straight to the caller.
        /// </summary>
        IEnumerator DoBindAccount(AuthRequest req, Action<BindAccountResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("auth/bind", req, successCallback, errorCallback);
        }

        IEnumerator DoReBindAccount(ReBindAccountRequest req, Action<BindAccountResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("auth/rebind", req, successCallback, errorCallback);
        }

        IEnumerator DoRecordSessionResumed(Action successCallback, ErrorResponseHandler errorCallback)
        {
            // Posts the shared empty body and wraps the caller's parameterless callback so it fits
            // DoRequest's typed one.
            yield return DoRequest("sessions/resume", NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoRecordSessionEnded(SessionEndRequest request, Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("sessions/end", request, delegate(NoResponseType a)
                                                         {
                                                             successCallback();
                                                         }, errorCallback);
        }

        /// <summary>
        /// Overload without a body: this is a GET.
        /// </summary>
        IEnumerator DoGetPlayer(Action<GetPlayerResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players", successCallback, errorCallback);
        }

        IEnumerator DoGetOtherPlayer(string playerID, Action<GetOtherPlayerResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // Path segments built from caller input are escaped with Uri.EscapeDataString, so
            // characters such as "/" or "?" in an ID stay inside that segment.
            yield return DoRequest(string.Format("players/{0}", Uri.EscapeDataString(playerID)), successCallback, errorCallback);
        }

        IEnumerator DoSearchForPlayersByName(string partialName, int resultsOffset, Action<PlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("players/search/names?partialName={0}&resultsOffset={1}", Uri.EscapeDataString(partialName), resultsOffset), successCallback, errorCallback);
        }

        IEnumerator DoSearchForPlayersByFriendCode(string friendCode, Action<PlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("players/search/friendCodes?friendCode={0}", Uri.EscapeDataString(friendCode)), successCallback, errorCallback);
        }

        IEnumerator DoGetPlayerProfile(string playerID, Action<PlayerProfileResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("players/profile/{0}", Uri.EscapeDataString(playerID)), successCallback, errorCallback);
        }

        IEnumerator DoGetConfiguration(Action<GetConfigurationResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("configuration", successCallback, errorCallback);
        }

        IEnumerator DoUpdatePlayer(UpdatePlayerRequest request, Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players", request, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        /// <summary>
        /// Both values are escaped: the variant type into the path and the variant ID into the
        /// query.
        /// </summary>
        IEnumerator DoRegisterVariant(string variantType, string variantID, Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("players/variants/{0}?variantID={1}", Uri.EscapeDataString(variantType), Uri.EscapeDataString(variantID)), NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoRegisterApplePushToken(string token, bool isSandboxToken, Action successCallback, ErrorResponseHandler errorCallback)
        {
            // Checks once per frame, logging a warning each time, until SessionID is set. If no
            // session ever arrives, the coroutine does not finish on its own.
            while (SessionID == default(Guid))
            {
                Debug.LogWarning ("[ServerManager] session not yet initialized, delaying APNS push token registration");
                yield return null;
            }

            // The sandbox flag is written as lowercase true or false in the query.
            yield return DoRequest(string.Format("players/apnsTokens?token={0}&isSandboxToken={1}", Uri.EscapeDataString(token), isSandboxToken ? "true" : "false"), NONE,
                delegate(NoResponseType a)
                {
                    successCallback();
                }, errorCallback);
        }

        IEnumerator DoRegisterGooglePushToken(string token, Action successCallback, ErrorResponseHandler errorCallback)
        {
            // Same wait for a session as the Apple registration above.
            while (SessionID == default(Guid))
            {
                Debug.LogWarning ("[ServerManager] session not yet initialized, delaying GCM push token registration");
                yield return null;
            }

            yield return DoRequest(string.Format("players/gcmTokens?token={0}", Uri.EscapeDataString(token)), NONE,
                delegate(NoResponseType a)
                {
                    successCallback();
                }, errorCallback);
        }

        IEnumerator DoGetTime(long clientTime, Action<GetTimeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // Sent with holdLock false, so it can run at the same time as a locked request.
            yield return DoRequest(string.Format("server/time?clientTime={0}", clientTime), successCallback, errorCallback, false);
        }

        IEnumerator DoProcessInAppPurchase(InAppPurchaseRequest request, Action<InAppPurchaseResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("iaps", request, successCallback, errorCallback);
        }

        IEnumerator DoBuyItem(PurchaseRequest request, Action<PurchaseResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("store/purchases", request, successCallback, errorCallback);
        }

        IEnumerator DoUnlockOrEvolveCard(UnlockCardRequest request, Action<UnlockCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("store/unlocks", request, successCallback, errorCallback);
        }

        IEnumerator DoCraftEquipment(CraftEquipmentRequest request, Action<CraftEquipmentResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("store/equipment", request, successCallback, errorCallback);
        }

        IEnumerator DoGetShipmentStore(string storeID, Action<GetShipmentStoreResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("store/shipments/{0}", Uri.EscapeDataString(storeID)), successCallback, errorCallback);
        }

        IEnumerator DoGetShipmentStores(Action<GetShipmentStoresResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("store/shipments", successCallback, errorCallback);
        }

        IEnumerator DoRefreshShipmentStore(string storeID, RefreshShipmentStoreRequest req, Action<RefreshShipmentStoreResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("store/shipments/{0}/refreshes", Uri.EscapeDataString(storeID)), req, successCallback, errorCallback);
        }

        IEnumerator DoBuyShipmentStoreItem(string storeID, PurchaseRequest req, Action<PurchaseResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("store/shipments/{0}/purchases", Uri.EscapeDataString(storeID)), req, successCallback, errorCallback);
        }


        IEnumerator DoTrainCard(TrainCardRequest request, Action<TrainCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("cards/training", request, successCallback, errorCallback);
        }

        IEnumerator DoLevelSkill(LevelSkillRequest request, Action<TrainCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("cards/skills", request, successCallback, errorCallback);
        }

        IEnumerator DoEquipEquipmentToCard(string cardDefID, EquipEquipmentRequest request, Action<EquipEquipmentResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("cards/{0}/equipment", Uri.EscapeDataString(cardDefID)), request, successCallback, errorCallback);
        }

        IEnumerator DoIncreaseCardEquipmentLevel(string cardDefID, Action<IncreaseEquipmentLevelResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // NONE makes this a POST even though the only input is in the path.
            yield return DoRequest(string.Format("cards/{0}/equipmentLevel", Uri.EscapeDataString(cardDefID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoLevelUpPlayer(Action<LevelUpResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players/levels", NONE, successCallback, errorCallback);
        }

        IEnumerator DoBorrowCard(string missionID, Action<BorrowCardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("battles/borrow?missionID={0}", Uri.EscapeDataString(missionID)), successCallback, errorCallback);
        }

        IEnumerator DoResetBorrowCards(ResetBorrowCardsRequest request, Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("battles/borrow/reset", request, successCallback, errorCallback);
        }

        IEnumerator DoStartMissionRequest(StartMissionRequest request, Action<StartMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("battles/start", request, successCallback, errorCallback);
        }

        IEnumerator DoEndMission(CompleteMissionRequest request, Action<CompleteMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("battles/end", request, successCallback, errorCallback);
        }

        IEnumerator DoAutoCompleteMission(string missionID, int times, Action<CompleteMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("battles/auto?missionID={0}&times={1}", Uri.EscapeDataString(missionID), times), NONE, successCallback, errorCallback);
        }

        IEnumerator DoGetInboxItems(Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("inboxItems", successCallback, errorCallback);
        }

        IEnumerator DoClaimInboxItem(ClaimInboxItemsRequest request, Action<ClaimInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("inboxItems/claim", request, successCallback, errorCallback);
        }

        IEnumerator DoDiscardInboxItem(DiscardInboxItemRequest request, Action<DiscardInboxItemResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("inboxItems/discard", request, successCallback, errorCallback);
        }

        IEnumerator DoSearchForGuildsByName(string partialName, int resultsOffset, Action<GetAvailableGuildsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/search?partialName={0}&resultsOffset={1}", Uri.EscapeDataString(partialName), resultsOffset), successCallback, errorCallback);
        }

        /// <summary>
        /// The two overloads differ only in the path: with an ID it fetches guilds/{id}, and
        /// without one the bare guilds path.
        /// </summary>
        IEnumerator DoGetGuild(string guildID, Action<GetGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/{0}", Uri.EscapeDataString(guildID)), successCallback, errorCallback);
        }

        IEnumerator DoGetGuild(Action<GetGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds", successCallback, errorCallback);
        }

        IEnumerator DoGetAvailableGuilds(Action<GetAvailableGuildsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds/available", successCallback, errorCallback);
        }

        IEnumerator DoCreateGuild(CreateGuildRequest request, Action<CreateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds", request, successCallback, errorCallback);
        }

        IEnumerator DoUpdateGuild(CreateGuildRequest request, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds/updates", request, successCallback, errorCallback);
        }

        IEnumerator DoJoinGuild(string guildID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/{0}/members", Uri.EscapeDataString(guildID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoLeaveGuild(Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds/members/leave", NONE, successCallback, errorCallback);
        }

        IEnumerator DoDisbandGuild(Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds/disband", NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoKickMemberFromGuild(string memberPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/kick", Uri.EscapeDataString(memberPlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoPromoteGuildMember(string memberPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/promote", Uri.EscapeDataString(memberPlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoDemoteGuildMember(string memberPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/demote", Uri.EscapeDataString(memberPlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoTransferGuildOwnership(string newOwnerPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/transferGuild", Uri.EscapeDataString(newOwnerPlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoInvitePlayerToGuild(string inviteePlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/invite", Uri.EscapeDataString(inviteePlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoRevokeGuildInvitation(string inviteePlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/disinvite", Uri.EscapeDataString(inviteePlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoGetGuildsLeaderboard(Action<GetGuildsLeaderboardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("guilds/leaderboard", successCallback, errorCallback);
        }

        IEnumerator DoGetGuildMembersLeaderboard(string guildID, Action<GetGuildMemberLeaderboardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/{0}/leaderboard", Uri.EscapeDataString(guildID)), successCallback, errorCallback);
        }

        IEnumerator DoRequestToJoinGuild(string guildID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/{0}/requests", Uri.EscapeDataString(guildID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoRescindRequestToJoinGuild(string guildID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/{0}/requests/rescind", Uri.EscapeDataString(guildID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoApproveRequestToJoinGuild(string requestingPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/approve", Uri.EscapeDataString(requestingPlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoRejectRequestToJoinGuild(string requestingPlayerID, Action<UpdateGuildResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("guilds/members/{0}/reject", Uri.EscapeDataString(requestingPlayerID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoGetQuests(Action<GetQuestsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("quests", successCallback, errorCallback);
        }

        IEnumerator DoClaimQuest(string questID, Action<ClaimQuestResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("quests/{0}/claim", Uri.EscapeDataString(questID)), NONE, successCallback, errorCallback);
        }

        /// <summary>
        /// apiRoot selects the PvP family of endpoints. It defaults to "pvp", while the public
        /// island methods pass "islands".
        /// </summary>
        IEnumerator DoRegisterForPvP(Action<RegisterForPvpResponse> successCallback, ErrorResponseHandler errorCallback, string apiRoot = "pvp")
        {
            yield return DoRequest(string.Format("{0}/registrations", apiRoot), NONE, successCallback, errorCallback);
        }

        IEnumerator DoGetCurrentPvpLeaderboardState(Action<GetCurrentPvpLeaderboardStateResponse> successCallback, ErrorResponseHandler errorCallback, string apiRoot = "pvp")
        {
            yield return DoRequest(string.Format("{0}/leaderboards", apiRoot), successCallback, errorCallback);
        }

        IEnumerator DoGetPvpOpponents(Action<GetPvpOpponentsResponse> successCallback, ErrorResponseHandler errorCallback, string apiRoot = "pvp")
        {
            yield return DoRequest(string.Format("{0}/opponents", apiRoot), successCallback, errorCallback);
        }

        IEnumerator DoStartPvpBattle(StartPvpBattleRequest request, Action<StartPvpBattleResponse> successCallback, ErrorResponseHandler errorCallback, string apiRoot = "pvp")
        {
            yield return DoRequest(string.Format("{0}/battles/start", apiRoot), request, successCallback, errorCallback);
        }

        IEnumerator DoCompletePvpBattle(CompletePvpBattleRequest request, Action<CompletePvpBattleResponse> successCallback, ErrorResponseHandler errorCallback, string apiRoot = "pvp")
        {
            yield return DoRequest(string.Format("{0}/battles/end", apiRoot), request, successCallback, errorCallback);
        }

        IEnumerator DoGetIslandPvpWinDefendStatus(Action<PvPWinDefendStatusResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("islands/battles/status",successCallback, errorCallback);
        }

        IEnumerator DoGetIslandPvpRewardsState(Action<GetIslandPvpRewardsStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("islands/rewards", successCallback, errorCallback);
        }

        IEnumerator DoClaimIslandPvpRewards(Action<ClaimIslandPvpRewardsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("islands/rewards/claim", NONE, successCallback, errorCallback);
        }

        IEnumerator DoPromoteIslandPvpPlayer(Action<RegisterForPvpResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("islands/promotions", NONE, successCallback, errorCallback);
        }

        IEnumerator DoGetIslandPvpTrophyLeaderboard(Action<GetIslandPvpTrophyLeaderboardResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("islands/trophies", successCallback, errorCallback);
        }

        IEnumerator DoGetIslandPvpActivityLog(Action<GetPvpActivityLogResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("islands/activity", successCallback, errorCallback);
        }

        IEnumerator DoHurryPvpAttemptRegeneration(Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players/pvp/hurry", NONE, successCallback, errorCallback);
        }

        IEnumerator DoResetPvpAttempts(Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players/pvp/reset", NONE, successCallback, errorCallback);
        }

        IEnumerator DoResetMissionAttempts(string missionID, Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("players/mission/reset?missionID={0}", Uri.EscapeDataString(missionID)), NONE, successCallback, errorCallback);
        }
                                 
        // Telemetry is explicitly a best effort attempt to see what is going on with clients. As such, no lock is held and sending is best effort.
        public IEnumerator DoLogTelemetry(BulkLogTelemetryRequest request, Action successCallback, ErrorResponseHandler errorCallback)
        {
            // Passes holdLock false, so a telemetry batch never waits for other requests and never
            // blocks them.
            yield return DoRequest("sessions/telemetry/bulk", request, delegate (NoResponseType a) {
                successCallback();
            }, errorCallback, false);
        }

        /// <summary>
        /// Public like the other onboarding and daily-reward coroutines, so another coroutine can
        /// yield on it directly instead of going through the wrapper method.
        /// </summary>
        public IEnumerator DoInitializeFtuePhase(InitializeFtuePhaseRequest request, Action<UpdateFtueProgressResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players/ftue" , request, successCallback, errorCallback);
        }

        public IEnumerator DoCompleteFtueStepRequest(CompleteFtueStepRequest request, Action<UpdateFtueProgressResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players/ftue/step", request, successCallback, errorCallback);
        }

        public IEnumerator DoClaimDailyRewards( Action<ClaimDailyRewardsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("players/dailyRewards", NONE, successCallback, errorCallback);
        }

        IEnumerator DoRecordAnalytics(BulkAnalyticsRequest request, Action successCallback, ErrorResponseHandler errorCallback)
        {
            // Uses the default lock, unlike the telemetry batch.
            yield return DoRequest("sessions/analytics/bulk", request, delegate (NoResponseType nrt) {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoPollForMainMenu(Action<MainMenuResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("mainMenu", successCallback, errorCallback);
        }

        IEnumerator DoDebugCreateInboxItem(DebugCreateInboxItemRequest request, Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/inboxItems", request, successCallback, errorCallback);
        }

        IEnumerator DoDebugAddMissionCurrencies(Action successCallback, ErrorResponseHandler errorCallback)
        {
            // Uses the overload without a body, so this debug call is a GET, unlike the debug
            // actions that post NONE.
            yield return DoRequest("debug/missionTickets", delegate (NoResponseType nrt) {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugRemoveMissionAttempts(Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/removeMissionAttempts", NONE, delegate (NoResponseType nrt) {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugAddCurrency(string currency, int delta, Action<InventoryChangeResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("debug/currency?currencyType={0}&quantity={1}", Uri.EscapeDataString(currency), delta), NONE, successCallback, errorCallback);
        }

        IEnumerator DoDebugUnlinkAccount(Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/account/unlink", NONE, delegate (NoResponseType nrt) {
                successCallback();
            }, errorCallback);
        }


        IEnumerator DoDebugUnlinkAccount(string accountType, Action successCallback, ErrorResponseHandler errorCallback)
        {
            // The account type name is escaped into the path.
            yield return DoRequest(string.Format("debug/account/unlink/{0}", Uri.EscapeDataString(accountType)), NONE, delegate (NoResponseType nrt) {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugTestRNG(Action<TestRNGResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/testRNG", successCallback, errorCallback);
        }

        IEnumerator DoDebugSetQuestState(QuestProgressInfo questState, Action<GetQuestsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // The quest state object itself is the POST body; the reply is the full quest list.
            yield return DoRequest("debug/quests", questState, successCallback, errorCallback);
        }

        IEnumerator DoDebugAddCard(string card, Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("debug/card?cardID={0}", Uri.EscapeDataString(card)), NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugRemoveCard(string card, Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("debug/card/remove?cardID={0}", Uri.EscapeDataString(card)), NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugSetCardState(DebugSetCardStateRequest request, Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/card/update", request, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugCompleteAllMissions(Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/missions", NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugPopulateIslandPvpActivity(DateTime moveTimestamp, long rank, Action<GetIslandPvpRewardsStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // moveTimestamp is converted to a Java timestamp for the query string.
            yield return DoRequest(string.Format("debug/islands/populateLog?moveTime={0}&moveRank={1}", TimeManager.DateTimeToJavaTimeStamp(moveTimestamp), rank), NONE, successCallback, errorCallback);
        }

        IEnumerator DoDebugSetIslandPvpActivity(long targetCurrencyAmount, Action<GetIslandPvpRewardsStateResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("debug/islands/setLog?amount={0}", targetCurrencyAmount), NONE, successCallback, errorCallback);
        }

        IEnumerator DoDebugPopulatePvpIsland(Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/islands/playergen", NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugCauseServerError(ErrorResponseHandler errorCallback)
        {
            // A GET with no body. The success branch only logs, because this endpoint should
            // always answer with an error.
            yield return DoRequest("debug/error", delegate (NoResponseType a)
            {
                Debug.LogError("Didn't get an error back from the debug error api?");

            }, errorCallback);
        }

        IEnumerator DoDebugFillGuild(Action successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/guilds/fillUp", NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugResetGoogleAchievements(string gpgsAuthCreds, Action successCallback, ErrorResponseHandler errorCallback)
        {
            // The server token is escaped into the query string.
            yield return DoRequest( string.Format("debug/gpgsAchievements/reset?serverToken={0}",Uri.EscapeDataString(gpgsAuthCreds)), NONE, delegate (NoResponseType a)
            {
                successCallback();
            }, errorCallback);
        }

        IEnumerator DoDebugGetConfigVariants(Action<DebugGetVariantsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("debug/variants", successCallback, errorCallback);
        }

        IEnumerator DoAdminAuthenticate(AdminAuthRequest authRequest, Action<AdminAuthResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("admin/auth", authRequest, delegate (AdminAuthResponse authData)
            {
                // Replaces SessionID with the admin session before the caller's callback runs, so
                // requests started inside that callback already use it.
                SessionID = new Guid(authData.sessionID);
                successCallback(authData);
            }, errorCallback);
        }

        IEnumerator DoAdminForceCreate(AdminAuthRequest authRequest, Action<AuthResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("admin/createoverride", authRequest, delegate (AuthResponse authData)
            {
                SessionID = new Guid(authData.sessionID);
                successCallback(authData);
            }, errorCallback);
        }

        IEnumerator DoAdminGetGuildsByName(string name, Action<AdminGuildSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/guilds/name?name={0}", Uri.EscapeDataString(name)), successCallback, errorCallback);
        }

        IEnumerator DoAdminResetGuildName(string id, Action<AdminGuildSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/guilds/resetname?id={0}", Uri.EscapeDataString(id)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoAdminResetGuildMotto(string id, Action<AdminGuildSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/guilds/resetmotto?id={0}", Uri.EscapeDataString(id)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoAdminGetPlayersByName(string name, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/name?name={0}", Uri.EscapeDataString(name)), successCallback, errorCallback);
        }

        IEnumerator DoAdminGetPlayersByFriendCode(string code, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/friendcode?code={0}", Uri.EscapeDataString(code)), successCallback, errorCallback);
        }

        IEnumerator DoAdminGetPlayersByAccountID(string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/accountid?id={0}", Uri.EscapeDataString(id)), successCallback, errorCallback);
        }

        IEnumerator DoAdminGetPlayersByExternalID(string providerName, string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/externalid?providerName={0}&id={1}", Uri.EscapeDataString(providerName), Uri.EscapeDataString(id)), successCallback, errorCallback);
        }

        IEnumerator DoAdminGetPlayersByExternalID(string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/externalid?id={0}", Uri.EscapeDataString(id)), successCallback, errorCallback);
        }

        IEnumerator DoAdminAdjustPlayerInventory(string id, string currency, int amount, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/currency?id={0}&currency={1}&quantity={2}", Uri.EscapeDataString(id), Uri.EscapeDataString(currency), amount), NONE, successCallback, errorCallback);
        }

        IEnumerator DoAdminResetPlayerName(string id, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/resetname?playerID={0}", Uri.EscapeDataString(id)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoAdminUnlinkAllExternalIDs(AdminUnlinkRequest request, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("admin/players/unlink", request, successCallback, errorCallback);
        }

        IEnumerator DoAdminUnlinkExternalID(AdminUnlinkRequest request, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // Same endpoint as DoAdminUnlinkAllExternalIDs; the fields set in the request decide
            // what is unlinked.
            yield return DoRequest("admin/players/unlink", request, successCallback, errorCallback);
        }

        IEnumerator DoAdminForceMissionProgress(string id, string missionID, Action<CompleteMissionResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/players/mission/progress?id={0}&missionID={1}", Uri.EscapeDataString(id), Uri.EscapeDataString(missionID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoAdminSendInboxMessage(AdminCreateInboxItemRequest request, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("admin/inbox/create", request, successCallback, errorCallback);
        }

        IEnumerator DoAdminGetPlayerInboxItems(string playerID, Action<GetInboxItemsResponse> successCallback , ErrorResponseHandler errorCallback)
        {
            yield return DoRequest(string.Format("admin/inbox/player?playerID={0}", Uri.EscapeDataString(playerID)), successCallback, errorCallback);
        }

        IEnumerator DoAdminDeletePersonalInboxItem(string playerID, string itemID, Action<AdminPlayerInfo> successCallback, ErrorResponseHandler errorCallback)
        {
            // Player and item IDs are escaped into the query string of a POST with an empty body.
            yield return DoRequest(string.Format("admin/inbox/player/delete?playerID={0}&itemID={1}",Uri.EscapeDataString(playerID), Uri.EscapeDataString(itemID)), NONE, successCallback, errorCallback);
        }

        IEnumerator DoAdminGetGlobalInboxItems(Action<GetInboxItemsResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            yield return DoRequest("admin/inbox/global", successCallback, errorCallback);
        }

        IEnumerator DoAdminToggleBan(AdminToggleBanRequest request, Action<AdminPlayerSearchResponse> successCallback, ErrorResponseHandler errorCallback)
        {
            // Wraps the callback in a delegate that passes the response on unchanged.
            yield return DoRequest("admin/players/ban", request, delegate(AdminPlayerSearchResponse response)
            {
                successCallback(response);
            }, errorCallback);
        }

        /// <summary>
        /// Passes a null body, which the main overload turns into a GET.
        /// </summary>
        IEnumerator DoRequest<T>(string url, Action<T> successCallback, ErrorResponseHandler errorCallback, bool holdLock = true)
        {
            yield return DoRequest(url, null, successCallback, errorCallback, holdLock);
        }

        /// <summary>
        /// Every server call ends here. It waits for a known environment, takes the lock if asked,
        /// builds the URL and request, adds headers, sends, releases the lock, and then routes the
        /// result to an event or a callback. T controls decoding: NoResponseType skips parsing.
        /// </summary>
        IEnumerator DoRequest<T>(string url, object request, Action<T> successCallback, ErrorResponseHandler errorCallback, bool holdLock = true)
        {
            // Checks once per frame, logging each time, while conf is missing or its environment
            // is UNKNOWN. This wait comes before the lock, so a waiting request does not block
            // others.
            while (LocalConfService.conf == null || LocalConfService.conf.config.environment == ServerEnvironment.UNKNOWN)
            {
                Debug.LogWarning("[ServerManager] No server environment loaded, will wait for initialization: " + url);
                yield return null;
            }

            if (holdLock)
            {
                // Waits one frame at a time until no locked request is in flight. Coroutines
                // resume one after another on the main thread, so checking and setting the flag
                // cannot interleave with another coroutine.
                while (requestInProgress)
                {
                    yield return null;
                }

                requestInProgress = true;
            }

            string fullURL = string.Format("{0}://{1}:{2}/{3}", GameServerProtocol, GameServerHostname, GameServerPort, url);

            UnityWebRequest uwr;

            if (request == null)
            {
                // UnityWebRequest.Get attaches its own download buffer, so the response text can
                // be read below in both branches.
                uwr = UnityWebRequest.Get(fullURL);
            }
            else
            {
                // Any non-null body, including NONE, makes the request a POST.
                uwr = new UnityWebRequest(fullURL, UnityWebRequest.kHttpVerbPOST);
                byte[] bytesToSend;
                // Serializes the body to JSON and gzips it when it is large enough. The
                // Content-Encoding header tells the server to inflate the bytes.
                bool didCompress = MaybeCompressData(request, out bytesToSend);
                if (didCompress)
                {
                    uwr.SetRequestHeader("Content-Encoding", "gzip");
                }
                uwr.uploadHandler = new UploadHandlerRaw(bytesToSend);
                // The content type stays JSON whether or not the bytes were gzipped.
                uwr.uploadHandler.contentType = MIME_TYPE_JSON;
                // The POST constructor leaves the download handler unset, so a buffer is attached
                // here for the response parsing below.
                uwr.downloadHandler = new DownloadHandlerBuffer();
            }

            uwr.SetRequestHeader(REQ_HEADER_ACCEPT, MIME_TYPE_JSON);

            // Header values are read when the request is built, after the lock wait, so a request
            // that waited picks up a session or version set in the meantime.
            if (SessionID != default(Guid))
            {
                uwr.SetRequestHeader(REQ_HEADER_SESSION, SessionID.ToString());
            }

            // Sends CurrentConfigurationVersion, not the last version the server announced.
            if (!string.IsNullOrEmpty(ConfigurationVersion))
            {
                uwr.SetRequestHeader(REQ_HEADER_CONF_VERSION, ConfigurationVersion);
            }

            if (!string.IsNullOrEmpty(versionNumber))
            {
                uwr.SetRequestHeader(REQ_HEADER_CLIENT_VERSION, versionNumber);
            }

            // The debug offset header is added only when the offset is non-zero.
            if (CurrentTimeManager != null && CurrentTimeManager.debugOffset != 0)
            {
                uwr.SetRequestHeader(REQ_HEADER_EVENT_DEBUG, CurrentTimeManager.debugOffset.ToString());
            }

            if (CurrentTimeManager != null)
            {
                // Client time is taken from coreTime and sent as a Java timestamp in text form.
                uwr.SetRequestHeader(REQ_HEADER_CLIENT_TIME, TimeManager.DateTimeToJavaTimeStamp(CurrentTimeManager.coreTime).ToString());
            }

            // Resumes when the transfer completes or fails.
            yield return uwr.Send();

            // The lock is released before the response is handled, so callbacks that start new
            // requests are not held up by this one.
            if (holdLock)
            {
                requestInProgress = false;
            }

            // Any status outside 200 to 298 is treated as a server error, including 0. For
            // example, 404 and 500 land here, while 200 and 204 do not.
            if (uwr.responseCode >= 299 || uwr.responseCode < 200)
            {
                try
                {
                    // Might not be failing on a proper response, auth might be expired or whatever.
                    // Give up on happier code paths and end up in the catch intentionally.
                    if (uwr == null || uwr.downloadHandler == null)
                    {
                        // Throws on purpose to reach the catch, which reports a connection error.
                        throw new Exception();
                    }

                    string respData = uwr.downloadHandler.text;
                    Debug.LogWarningFormat("[ServerManager] Request error: {0} data: {1}", uwr.responseCode, respData);

                    // The body is parsed as an ErrorResponse. Text that cannot be parsed throws
                    // and also ends in the catch.
                    ErrorResponse errResponse = JsonMapper.ToObject<ErrorResponse>(respData);

                    // Routing uses the code inside the error body, not uwr.responseCode. 401
                    // raises the session-expired event, and 412 with a known message raises an
                    // upgrade event; in those cases the request's own error callback is never
                    // called.
                    if (errResponse.code == 401)
                    {
                        OnSessionExpiredHandler();
                    }
                    else if (errResponse.code == 412 && errResponse.message == ERR_CONF_UPGRADE_REQUIRED)
                    {
                        OnConfUpgradeRequiredHandler();
                    }
                    else if (errResponse.code == 412 && errResponse.message == ERR_CLIENT_UPGRADE_REQUIRED)
                    {
                        OnClientUpgradeRequiredHandler();
                    }
                    else
                    {
                        // Every other error reaches the caller with the HTTP status as a string,
                        // such as "500".
                        errorCallback(uwr.responseCode.ToString(), errResponse);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("Caught uwr error response handling exception: {0}", e);
                    // Also catches exceptions thrown by the event handlers or by the error
                    // callback, and turns them into a connection error.
                    OnConnectionErrorHandler();
                }

                // No success callback runs after an error.
                yield break;
            } 
            else if (uwr.isError)
            {
                // Reached only with a status from 200 to 298 when the transfer still reports a
                // system error. The caller gets no callback, only the connection-error event.
                Debug.LogWarningFormat("[ServerManger] UWR system error: {0}  -- code: {1}", uwr.error, uwr.responseCode);

                OnConnectionErrorHandler();

                yield break;
            }

            string respCurrentConf = uwr.GetResponseHeader(RESP_HEADER_CURRENT_CONF);
            // No event is raised while LastSeenConfigurationVersion is null or empty, that is
            // before ConfigurationVersion is first set, and none when the header is missing.
            if (respCurrentConf != null && !string.IsNullOrEmpty(LastSeenConfigurationVersion) && LastSeenConfigurationVersion != respCurrentConf)
            {
                // Updated before raising the event, so a later response with the same header
                // counts as already announced.
                LastSeenConfigurationVersion = respCurrentConf;
                OnNewConfVersionAvailable(LastSeenConfigurationVersion);
            }
            
            if (typeof(T) == typeof(NoResponseType))
            {
                // No parsing for NoResponseType; the callback receives default(T).
                successCallback(default(T));
            }
            else
            {
                string data = uwr.downloadHandler.text;

                // Parsing uses the importers registered in Awake. A body that does not match T
                // throws out of the coroutine, and no callback runs.
                T respData = JsonMapper.ToObject<T>(data);

                // Only replies that derive from BaseResponse can carry quest data. Both quest
                // events fire before the caller's success callback.
                BaseResponse br = respData as BaseResponse;
                if (br != null && br.updatedQuests != null && br.updatedQuests.Count > 0)
                {
                    OnQuestsUpdatesAvailable(br);
                }
                if (br != null && br.questInlineInventory != null && br.questInlineInventory.Count > 0 )
                {
                    OnQuestInlineInventory(br.questInlineInventory);
                }                
                successCallback(respData);
            }
        }

        /// <summary>
        /// Returns true with gzip bytes when the UTF-8 JSON is at least MIN_BYTES_FOR_COMPRESSION
        /// bytes long, and false with the plain bytes otherwise. Example: a 2000-byte body is
        /// compressed, a 1023-byte body is sent as is.
        /// </summary>
        private bool MaybeCompressData(object request, out byte[] target)
        {
            byte[] uncompressedBytes = Encoding.UTF8.GetBytes(JsonMapper.ToJson(request));

            // Don't bother compressing if it's going to take up more data to do it (and would only save a bit of cpu..)
            if (uncompressedBytes.Length >= MIN_BYTES_FOR_COMPRESSION)
            {
                using (MemoryStream compressedIntoMemoryStream = new MemoryStream())
                {
                    using (GZipStream byteCompressor = new GZipStream(compressedIntoMemoryStream, CompressionMode.Compress))
                    {
                        byteCompressor.Write(uncompressedBytes, 0, uncompressedBytes.Length);
                        // Closing the gzip stream writes its last block and footer into the memory
                        // stream; an array read before that would be incomplete.
                        // MemoryStream.ToArray still works after the stream has been closed.
                        byteCompressor.Close();
                        target = compressedIntoMemoryStream.ToArray();
                    }
                }

                return true;
            }


            // Below the threshold the plain JSON bytes are sent, and the false result tells
            // DoRequest to leave out the Content-Encoding header.
            target = uncompressedBytes;
            return false;
        }
    }
}
