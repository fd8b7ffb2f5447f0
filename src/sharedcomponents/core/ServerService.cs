/*
 * Builds the ServerManager and chat manager GameObjects under the context view and turns their
 * events into injected signals. Strange fills the properties first, then PostConstruct creates the
 * ServerManager, hands it the config service and time manager, wires its version, upgrade,
 * connection and session events to signals, and subscribes to Unity's log stream. From then on,
 * error and exception logs are sent as telemetry through that ServerManager, at most ten per
 * one-minute window. The chat manager exists only after CreateChatServerManager is called, so
 * GetChatServerManager returns null before that.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.context.api;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server.chat;
using jalvabex.prirovex.monocle.server.chat.protocol;

namespace jalvabex.prirovex.sharedcomponents.core {
	public class ServerService : IServerService {
        /// <summary>
        /// Both managers are parented to this object, so they are destroyed with it.
        /// </summary>
        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject contextView { get; set; }

        [Inject]
        public ILocalConfigService localConfService { get; set; }

        [Inject]
        public NewConfVersionAvailableSignal newVersionSignal { get; set; }

        [Inject]
        public ConfUpgradeRequiredSignal confUpgradeRequiredSignal { get; set; }

        [Inject]
        public ClientUpgradeRequiredSignal clientUpgradeRequiredSignal { get; set; }

        [Inject]
        public ShowConnectionErrorPopupSignal showConnectionErrorViewSignal { get; set; }

        [Inject]
        public ShowSessionExpiredPopupSignal showSessionExpiredViewSignal { get; set; }

		[Inject]
        public ChatServerConnectedSignal chatServerConnectedSignal { get; set; }

        [Inject]
        public ChatServerDisconnectedSignal chatServerDisconnectedSignal { get; set; }

        [Inject]
        public ChatMessageReceivedSignal chatMessageReceivedSignal { get; set; }

        /// <summary>
        /// Its s member becomes the ServerManager's CurrentTimeManager.
        /// </summary>
        [Inject]
        public TimeService timeService { get; set; }

        /// <summary>
        /// Assigned in PostConstruct and null before it runs.
        /// </summary>
        public ServerManager s {
            get;
            private set;
        }

        /// <summary>
        /// Null until CreateChatServerManager runs; each later call replaces it with a new object.
        /// </summary>
        public IChatServerManager c {
            get;
            private set;
        }

        public ServerService() {
            Debug.Log( "Building Server Service" );
        }

        public ServerManager GetServerManager() {
            return s;
        }

        public IChatServerManager GetChatServerManager() {
            return c;
        }

        [PostConstruct]
        public void PostConstruct() {
            // Create server manager
            GameObject go = new GameObject( "ServerManager" );
            go.transform.parent = contextView.transform;

            s = go.AddComponent<ServerManager>();
            s.LocalConfService = localConfService;
            s.CurrentTimeManager = timeService.s;

            // Each handler logs a warning and dispatches its signal with no arguments, so
            // listeners learn of the event but not the version string, which is only logged.
            s.OnNewConfVersionAvailable += delegate(string newVersion) {
                Debug.LogWarningFormat( "Server manager reports new version {0} available", newVersion );
                newVersionSignal.Dispatch();
            };

            s.OnConfUpgradeRequiredHandler += delegate() {
                Debug.LogWarning( "Server manager reports configuration upgrade is required" );
                confUpgradeRequiredSignal.Dispatch();
            };

            s.OnClientUpgradeRequiredHandler+= delegate() {
                Debug.LogWarning( "Server manager reports client upgrade is required" );
                clientUpgradeRequiredSignal.Dispatch();
            };

            s.OnConnectionErrorHandler+= delegate() {
                Debug.LogWarning( "Server manager reports connection error" );
                showConnectionErrorViewSignal.Dispatch();
            };

            s.OnSessionExpiredHandler+= delegate() {
                Debug.LogWarning( "Server manager reports session expired" );
                showSessionExpiredViewSignal.Dispatch();
            };

            // After this, every Unity log message reaches HandleLog; no code in this class
            // unsubscribes it.
            Application.logMessageReceived += HandleLog;
        }

        
		/// <summary>
		/// Each call makes a new GameObject and manager, wiring its connected, disconnected and
		/// message events to signals.
		/// </summary>
		public void CreateChatServerManager () {
			// Create ChatServerManager.
			GameObject cgo = new GameObject( "ChatServerManager" );
			cgo.transform.parent = contextView.transform;
		
			c = cgo.AddComponent<jalvabex.prirovex.monocle.server.chat.ChatServerManager>();	
			
			// The lambdas forward each event to its signal, passing a received message through
			// unchanged.
			c.OnConnected += () => chatServerConnectedSignal.Dispatch();
			c.OnDisconnected += () => chatServerDisconnectedSignal.Dispatch();
			c.OnMessageReceived += ( ChatServerMessage message ) => chatMessageReceivedSignal.Dispatch( message );

			((jalvabex.prirovex.monocle.server.chat.ChatServerManager)c).LocalConfService = localConfService;
			((jalvabex.prirovex.monocle.server.chat.ChatServerManager)c).ConnectionManager = new jalvabex.prirovex.monocle.server.chat.DefaultChatServerConnectionManager();
		}

        /// <summary>
        /// Keeps only errors and exceptions, appends the first stack trace line after " *** ", and
        /// passes the result on. Example: "Boom" with trace "A.B()\nC.D()" becomes "Boom ***
        /// A.B()". Split always yields at least one element, so an empty trace still appends " ***
        /// ".
        /// </summary>
        public void HandleLog( string logString, string stackTrace, LogType logType ) {
            if( logType == LogType.Error || logType == LogType.Exception ) {
                string details = logString;

                string[] stacktraceLines = stackTrace.Split('\n');
                if( stacktraceLines.Length > 0 ) {
                    details += " *** " + stacktraceLines[0];
                }

                OnLogMessage( logType, details);
            }
        }

        /// <summary>
        /// Telemetry uploads sent in the current window.
        /// </summary>
        int telemLogCount = 0;
        const int MAX_TELEM_LOG_COUNT_PER_INTERVAL = 10;

        /// <summary>
        /// End of the current window, first set one minute after the service is constructed.
        /// </summary>
        System.DateTime telemLogCountNextReset = System.DateTime.UtcNow.AddMilliseconds( 60000.0 );
        const long TELEM_LOG_COUNT_RESET_INTERVAL_MS = 60000; // One minute

        /// <summary>
        /// Fixed-window rate limit: when the current time reaches telemLogCountNextReset the count
        /// drops to zero, then a message is sent only while the count is below
        /// MAX_TELEM_LOG_COUNT_PER_INTERVAL; the rest are dropped without notice. Example: twelve
        /// errors in one second send ten and drop two. Because windows are fixed, up to twenty can
        /// go out close together around a boundary.
        /// </summary>
        private void OnLogMessage( LogType logType, string message ) {
            // Repeats HandleLog's level check, so only errors and exceptions count against the
            // limit.
            if( logType == LogType.Error || logType == LogType.Exception ) {
                if( System.DateTime.UtcNow >= telemLogCountNextReset ) {
                    // Time to reset telem count
                    telemLogCount = 0;
                    // The new window starts from the first error after expiry, not from the old
                    // boundary.
                    telemLogCountNextReset = System.DateTime.UtcNow.AddMilliseconds( TELEM_LOG_COUNT_RESET_INTERVAL_MS );
                }

                if( telemLogCount < MAX_TELEM_LOG_COUNT_PER_INTERVAL ) {
                    // Log the error
                    telemLogCount++;

                    Dictionary<string, object> telemetryDetails = new Dictionary<string, object>();
                    telemetryDetails.Add( "unityLogType", logType );
                    telemetryDetails.Add( "unityLogMessage", message );

                    // Success does nothing; a failure logs only a warning, which HandleLog
                    // ignores, so a failed upload does not produce another upload.
                    s.LogTelemetry(LogTelemetryRequest.TelemetryLevel.ERROR, telemetryDetails,
                        () => {},
                        (string httpError, ErrorResponse errResp) => {
                            Debug.LogWarningFormat( "Telemtry upload failed httpError={0} code={1} error={2} message={3}",
                                httpError, errResp.code, errResp.err, errResp.message                 
                            );
                        }
                    );
                }
            }
        }
	}
}
