/*
 * Runs the client's whole startup as one retained command. Each step is usually started from the
 * previous step's callback: local configuration, attribution and crash reporting SDKs, Facebook,
 * anonymous and native-platform sign-in, server authentication, analytics, remote configuration,
 * player and guild data, asset bundles, localization, store and tutorial variants, and ads. A
 * finished step removes its name from the shared milestones list through UpdateProgressBar, which
 * recomputes the progress fraction and calls UpdateMilestoneProgress. The start signal is
 * dispatched and the command released only once that list is empty and the splash screen has
 * reported its requirements met. Server rejections and download failures set abortCommand, which
 * stops further progress reporting and shows an error popup instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

using com.adjust.sdk;

namespace jalvabex.prirovex.monocle
{
	// Handles loading of configuration and other initial elements

	public class SetupMonocleCoreCommand : Command
	{
		// Constants
		private const int FAKE_BUNDLE_QUANTITY = 100;
		/// <summary>
		/// PlayerPrefs key holding the bundle milestone count from the previous run.
		/// FAKE_BUNDLE_QUANTITY is used when the key is absent, so the progress bar has a
		/// denominator before the real bundle list is known.
		/// </summary>
		private static string FAKE_BUNDLE_KEY = "loading_asset_bundle_padding";

		// Injections
		[Inject]
		public MonocleAssetsManagementService assetsMgtService { get; set; }

		[Inject] public ShowSplashScreenSignal<SplashScreenViewParams> showSplashScreenSignal { get; set; }
		[Inject] public GameConfigurationService gameConfigurationService { get; set; }
		[Inject] public AssetBundleRulesService assetBundleRulesService { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public TelemetryService telemetryService { get; set; }
		[Inject] public ILocalConfigService localConfService { get; set; }
		[Inject] public TimeService timeService { get; set; }
		[Inject] public NativePlatformAuthService nativePlatformAuthService { get; set; }
		[Inject] public ICSService csService { get; set; }
		[Inject] public ShowMainMenuViewSignal<NoParams> showMainMenuViewSignal { get; set; }
		[Inject] public IAnalyticsService analyticsService { get; set; }
		[Inject] public StorePurchasingService storePurchasingService { get; set; }
		[Inject] public StoreDefinitionService storeDefinitionService { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public FtueManagerService ftueManagerService { get; set; }
		[Inject] public StartSignal startSignal { get; set; }
		[Inject] public LocalConfigurationLoadedSignal localConfLoadedSignal { get; set; }
		[Inject] public RestartClientSignal restartClientSignal { get; set; }
		[Inject] public LogIntoFacebookSignal<LogIntoFacebookParams> logIntoFacebookSignal { get; set; }
		[Inject] public ShowTermsOfServicePopupViewSignal showTermsOfServicePopupViewSignal { get; set; }
		[Inject] public ConfirmTermsOfServiceSignal confirmTermsOfServiceSignal { get; set; }
		[Inject] public ShowPlayerBannedPopupViewSignal<PlayerBannedPopupViewParams> showPlayerBannedPopupViewSignal { get; set; }
		[Inject] public ShowMaintenanceModePopupSignal showMaintenanceModePopupSignal { get; set; }
		[Inject] public ShowConnectionErrorPopupSignal showConnectionErrorPopupSignal { get; set; }
		/// <summary>
		/// Root object of the context; the loaders created during startup are parented under it.
		/// </summary>
		[Inject (ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }

		// Member variables
		private int currentAssetBundlePadding = 0;
		/// <summary>
		/// Set until CreateBundleMilestones runs; UpdateProgressBar adds the placeholder padding to
		/// the remaining count only while this is true.
		/// </summary>
		private bool useAssetBundleMilestonePadding = true;
		/// <summary>
		/// Fetched from the injection binder in Execute; UpdateMilestoneProgress dispatches on it,
		/// so it must be set before the first progress update.
		/// </summary>
		protected UpdateProgressBarSignal<float, string> updateSignal;
		/// <summary>
		/// Fraction from 0 to 1, recomputed by UpdateProgressBar and sent with every status
		/// message.
		/// </summary>
		protected float currentProgress;

		/// <summary>
		/// Names of the steps still pending; a step counts as done once its name is removed.
		/// CreateBundleMilestones later appends one "Bundle:"-prefixed entry per bundle to load.
		/// </summary>
		protected List<string> milestones = new List<string>();
		/// <summary>
		/// Denominator for the progress fraction: the fixed step count plus the padding, later
		/// corrected to the real bundle count.
		/// </summary>
		protected int totalNumberOfMilestones;
		/// <summary>
		/// Reused for every status message, so each update clears it first.
		/// </summary>
		protected StringBuilder notifyWaitLog = new StringBuilder(256);

		private string localizationPath;
		/// <summary>
		/// Collects bundle queue items between PrepareBundleQueue and ProcessBundleQueue.
		/// </summary>
		protected List<AsyncBundlesQueueItem> assetBundleQueueList = new List<AsyncBundlesQueueItem>();
		/// <summary>
		/// Once set, UpdateMilestoneProgress returns at once, so no further status is shown and the
		/// start signal is never dispatched. FailedToDownloadAnItem also uses it to show the error
		/// popup only once.
		/// </summary>
		private bool abortCommand = false;
		/// <summary>
		/// Set by the splash screen callback; the game may start only when this is true and no
		/// milestones remain.
		/// </summary>
		private bool allowGameToStart = false;
		/// <summary>
		/// Read by the Adjust attribution delegate to decide whether to send attribution now or
		/// queue it in waitingAnalytics.
		/// </summary>
		private bool analyticsLoaded = false;
		/// <summary>
		/// Filled in InitAssetBundleManager. CreateBundleMilestones, LoadBaseAssetBundles and
		/// LoadCardAssetBundles read it, so they may run only after that point.
		/// </summary>
		private AssetBundleRulesModel assetBundleRules;
		/// <summary>
		/// Held in a field so the callback object passed to PZAndroid.Init stays referenced after
		/// Execute returns.
		/// </summary>
		private PZCallback pzCallback;
		/// <summary>
		/// Guarantees the end of StartupLoadingEvent is logged only once, even though
		/// UpdateMilestoneProgress runs many times after both bundle milestones are gone.
		/// </summary>
		protected bool assetsBundlesMarkedAsCompleted = false;
		/// <summary>
		/// Attribution reports queued until analytics is ready; InitAnalytics invokes them all and
		/// then resets this to an empty action.
		/// </summary>
		private Action waitingAnalytics = () => {};

		/// <summary>
		/// Raised when the last base bundle has loaded; GetPlayerFromServer subscribes
		/// InitAfterAssetsManager to it.
		/// </summary>
		public event Action OnBaseBundlesDownloadComplete = delegate { };

		public override void Execute()
		{
			// Stores the time since startup in milliseconds, for example 2.5 seconds becomes 2500.
			telemetryService.loggedEvents.Add("SetupMonocleCoreCommand:Time.realtimeSinceStartup", (long) (Time.realtimeSinceStartup * 1000));

			telemetryService.LogLoadingEventStart("PacketZoomInitEvent", "PacketZoom Init");	
			pzCallback = new PZCallback(telemetryService);
			PZAndroid.Init("YOUR_PACKETZOOM_APP_KEY", "YOUR_PACKETZOOM_SEGMENT_ID", pzCallback);

			telemetryService.LogLoadingEventStart("GameLoadingInitEvent", "Starting setup");

			// Reset here so the game cannot start before the splash screen callback below has run.
			allowGameToStart = false;
			Application.targetFrameRate = 30;

			useAssetBundleMilestonePadding = true;
			// On the first run the key is absent and the padding is 100. Later runs use the bundle
			// count stored by CreateBundleMilestones.
			currentAssetBundlePadding = PlayerPrefs.GetInt(FAKE_BUNDLE_KEY, FAKE_BUNDLE_QUANTITY);

			// Keeps the command alive after Execute returns, because the startup chain is
			// asynchronous. Release in UpdateMilestoneProgress or OnRestartMessageComplete ends
			// it.
			Retain();

			// Add localization manager
			LocalizationManagerInitializer localizationLoader = GameObject.Instantiate(Resources.Load("LocalizationManagerInitializer", typeof(LocalizationManagerInitializer))) as LocalizationManagerInitializer;
			// Parents the loader under the context view so it lives alongside the other startup
			// objects.
			localizationLoader.transform.parent = contextView.transform;
			localizationLoader.Initialize();

			// Number of milestones to be updated for progress bar
			milestones.Clear();
			// Each name added here must later be passed to UpdateProgressBar by exactly the step
			// that completes it. A name that is never removed keeps the game from starting.
			milestones.Add("LocalConfiguration");
			milestones.Add("HockeyApp");
			milestones.Add("Facebook");
			milestones.Add("NativeAuth");
			milestones.Add("GameServer");
			milestones.Add("GameConfigurations");
			milestones.Add("GetPlayer");
			milestones.Add("GetGuild");
			milestones.Add("Analytics");
			milestones.Add("PurchaseService");
			milestones.Add("CustomerService");
			milestones.Add("BaseBundles");
			milestones.Add("CardBundles");
			milestones.Add("LocalizationBundles");
			milestones.Add("AssetBundleManager");
			milestones.Add("StoreVariantsInit");
			milestones.Add("FtueVariantsInit");
			milestones.Add("RevenueRecognition");
			milestones.Add("MoPub");

			// With the 19 names above and the default padding of 100, the total is 119, so the
			// first update shows 1 - 119/119 = 0.
			totalNumberOfMilestones = milestones.Count + currentAssetBundlePadding;

			// show the splash screen and wait until all asset loading is done to hide it
			SplashScreenViewParams splashParams = new SplashScreenViewParams();
			// The splash screen calls this once its own requirements are met. It starts the game
			// directly if every milestone is already done; otherwise the last UpdateProgressBar
			// call will.
			splashParams.splashScreenRequirementsMetCallback = () =>
			{
				allowGameToStart = true;
				UpdateMilestoneProgress();
			};

			showSplashScreenSignal.Dispatch(splashParams);

			// Obtain progress bar signal
			updateSignal = injectionBinder.GetInstance<UpdateProgressBarSignal<float, string>>();
			UpdateMilestoneProgress();

			// Only the first step is started here; every later step is chained from callbacks.
			StartLocalConfLoading();
		}

		/// <summary>
		/// Called after every milestone change and from the splash callback. It either dispatches
		/// the start signal and releases the command, or reports which milestones are still
		/// pending.
		/// </summary>
		public void UpdateMilestoneProgress()
		{
			if (abortCommand)
				return;

			// Both bundle group milestones are gone, so all startup asset loading is finished; the
			// flag keeps the end event from being logged again.
			if (!milestones.Contains("CardBundles") &&
				!milestones.Contains("BaseBundles") &&
				!assetsBundlesMarkedAsCompleted)
			{
				assetsBundlesMarkedAsCompleted = true;
				telemetryService.LogLoadingEventEnd("StartupLoadingEvent", "Completed all startup asset loading.");	
			}

			if (milestones.Count == 0 && allowGameToStart)
			{
				telemetryService.LogLoadingEventEnd("GameLoadingInitEvent", "Game setup complete");	
			}

			// All milestones are done, and splashscreen is no longer being shown
			if (milestones.Count == 0 && allowGameToStart)
			{
				notifyWaitLog.Clear();
				notifyWaitLog.Append("Game is ready");

				updateSignal.Dispatch(currentProgress, notifyWaitLog.ToString());
				Debug.Log("SetupMonocleCoreCommand:Completed");

				// The start signal goes out only after the final "Game is ready" status, and the
				// command is released right after.
				startSignal.Dispatch();

				Release();
			}
			else
			{
				// Builds a status text such as "Waiting on GetPlayer MoPub " from the names still
				// in the list.
				notifyWaitLog.Clear();
				notifyWaitLog.Append("Waiting on ");

				foreach (string milestone in milestones)
				{
					notifyWaitLog.Append(milestone + " ");
				}

				updateSignal.Dispatch(currentProgress, notifyWaitLog.ToString());
			}
		}

		private void StartLocalConfLoading()
		{
			telemetryService.LogLoadingEventStart("LoadConfigGameInitEvent", "Local Config Loading start.");	

			// The listener is added before LoadLocalConfigs, so a completion signalled during that
			// call is still caught. Adjust and HockeyApp both read the loaded configuration, so
			// they start here.
			localConfLoadedSignal.AddListener(() => {
				telemetryService.LogLoadingEventEnd("LoadConfigGameInitEvent", "Local Config Loading end.");	
				UpdateProgressBar("LocalConfiguration");
				InitAdjust();
				InitHockeyApp();
			});

			localConfService.LoadLocalConfigs();
		}

		private void InitHockeyApp()
		{
			telemetryService.LogLoadingEventStart("HockeyAppInitEvent", "HockeyApp init start.");	

			HockeyAppIDGroup hockeyIdGroup = localConfService.conf.config.GetIDGroup();

			// Creates the crash reporter only when the configuration has an ID and no instance
			// exists yet; otherwise the step still counts as done.
			if (hockeyIdGroup != null &&
				GameObject.FindObjectOfType<HockeyAppAndroid>() == null && 
				!string.IsNullOrEmpty(hockeyIdGroup.id))
			{
				HockeyAppAndroid hockeyAppInstance = GameObject.Instantiate<HockeyAppAndroid>(Resources.Load<HockeyAppAndroid>("HockeyAppUnityAndroid"), contextView.transform);
				hockeyAppInstance.appID = hockeyIdGroup.id;
				hockeyAppInstance.secret = hockeyIdGroup.secret;
				hockeyAppInstance.Activate();
			}

			telemetryService.LogLoadingEventEnd("HockeyAppInitEvent", "HockeyApp init end.");	

			UpdateProgressBar("HockeyApp");

			// Continues the chain whether or not HockeyApp was activated.
			InitFacebook();
		}

		private void InitFacebook()
		{
			telemetryService.LogLoadingEventStart("FacebookInitEvent", "Facebook init start.");	

			Debug.Log("InitFacebook");
			// Runs after the Facebook SDK is ready. Every path ends in PostFacebookLogin, so the
			// chain continues whether the login succeeds, fails or is cancelled.
			Facebook.Unity.InitDelegate postInitProcess = () => {
				bool wasLoggedInPreviously = false;

				// The stored flag is 1 when the player had logged in before; a missing key means
				// no silent login is tried.
				if (PlayerPrefs.HasKey("FACEBOOK_LOGIN_PREVIOUS_KEY"))
				{
					wasLoggedInPreviously = PlayerPrefs.GetInt("FACEBOOK_LOGIN_PREVIOUS_KEY") == 1;
				}

				// A silent login is tried only if the player was logged in before and the SDK does
				// not already report a session.
				if (wasLoggedInPreviously && !Facebook.Unity.FB.IsLoggedIn)
				{
					// Attempt to silently login
					LogIntoFacebookParams loginParams = new LogIntoFacebookParams();
					// The same continuation is used for all three outcomes, because
					// PostFacebookLogin itself checks whether a session exists.
					loginParams.successCallback = PostFacebookLogin;
					loginParams.failedCallback = PostFacebookLogin;
					loginParams.cancelledCallback = PostFacebookLogin;

					logIntoFacebookSignal.Dispatch(loginParams);
				}
				else
				{
					PostFacebookLogin();
				}
			};

			// Skips FB.Init when the SDK was already initialized, for example on a client restart.
			if (Facebook.Unity.FB.IsInitialized)
			{
				postInitProcess.Invoke();
			}
			else
			{
				Facebook.Unity.FB.Init(postInitProcess);
			}
		}

		/// <summary>
		/// Starts the credential list. The Facebook token is included only when a current access
		/// token exists; otherwise the stored previous-login flag is cleared so later launches stop
		/// trying a silent login.
		/// </summary>
		private void PostFacebookLogin()
		{
			UpdateProgressBar("Facebook");

			List<AuthRequest.AuthRequestGroup> creds = new List<AuthRequest.AuthRequestGroup>();

			if (Facebook.Unity.FB.IsLoggedIn && Facebook.Unity.AccessToken.CurrentAccessToken != null)
			{
				Facebook.Unity.AccessToken fbAccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;

				var facebookCredentialInfo = new AuthRequest.AuthRequestGroup()
				{
					authType = AuthRequest.AuthType.FACEBOOK.ToString(),
					credentials = fbAccessToken.TokenString,
					expectedUserID = fbAccessToken.UserId
				};

				creds.Add(facebookCredentialInfo);
			}
			else
			{
				// Remove any logging in preference here, as we cannot login for some reason
				if (PlayerPrefs.HasKey("FACEBOOK_LOGIN_PREVIOUS_KEY"))
				{
					// Deleting the key makes InitFacebook skip the silent login attempt on the
					// next launch.
					PlayerPrefs.DeleteKey("FACEBOOK_LOGIN_PREVIOUS_KEY");
				}
			}

			telemetryService.LogLoadingEventEnd("FacebookInitEvent", "Facebook init end.");	

			// Add a secondary auth option
			AddAnonymousDeviceAuthentication(creds);
		}

		private void AddAnonymousDeviceAuthentication(List<AuthRequest.AuthRequestGroup> creds)
		{
			telemetryService.LogLoadingEventStart("NativeAuthInitEvent", "Anonymous device auth init start.");	

			// Always add this because if you do not have or refuse a native id, the server
			//	MUST be aware of the anon ID.
			string anonID  = serverService.GetServerManager().AnonymousID.ToString();

			// The anonymous ID serves as both the credential and the expected user ID. This entry
			// comes after any Facebook entry in the list.
			var anonymousCredInfo = new AuthRequest.AuthRequestGroup()
			{
				authType = AuthRequest.AuthType.ANONYMOUS.ToString(),
				credentials = anonID,
				expectedUserID = anonID
			};

			creds.Add(anonymousCredInfo);

			// Add native authentication
			AuthenticateOnNativePlatform(creds);
		}

		private void AuthenticateOnNativePlatform(List<AuthRequest.AuthRequestGroup> creds)
		{
			// Called with the native token on success, or with null when native authentication is
			// skipped or fails. Either way it passes the NativeAuth milestone and continues to
			// server authentication with the credentials gathered so far.
			System.Action<string> followUp = (string cred) =>
			{
				UpdateProgressBar("NativeAuth");

				// A non-empty token adds a native credential and is stored for the next launch. An
				// empty or null token removes any stored token.
				if (string.IsNullOrEmpty(cred) == false)
				{
					var authCredInfo = new AuthRequest.AuthRequestGroup()
					{
						authType = nativePlatformAuthService.util.GetCurrentAuthType().ToString(),
						credentials = cred,
						expectedUserID = nativePlatformAuthService.util.GetNativePlayerID()
					};

					creds.Add(authCredInfo);
					// The stored token is read back below to decide whether to try native
					// authentication at all.
					PlayerPrefs.SetString("NATIVE_AUTH_PREVIOUS_TOKEN", cred);
				}
				else
				{
					// remove any logging in preference here, as we cannot login for some reason
					if (PlayerPrefs.HasKey("NATIVE_AUTH_PREVIOUS_TOKEN"))
					{
						PlayerPrefs.DeleteKey("NATIVE_AUTH_PREVIOUS_TOKEN");
					}
				}

				telemetryService.LogLoadingEventEnd("NativeAuthInitEvent", "Anonymous device auth init end.");	
				AuthenticateWithServer(creds);
			};

			// Attempt to silently login
			string nativeAuthToken = PlayerPrefs.GetString("NATIVE_AUTH_PREVIOUS_TOKEN");
			// The stored value "---NoThanks---" skips the native platform request and continues
			// without a native credential.
			if (nativeAuthToken.Equals("---NoThanks---"))
			{
				followUp.Invoke(null);
			}
			else
			{
				// The error callback also calls followUp with null, so a native platform failure
				// does not stop the startup chain.
				nativePlatformAuthService.Authenticate(followUp, (string err) =>
				{
					Debug.LogFormat("Native platform did not initalize; err:{0}", err);
					followUp.Invoke(null);
				}, false);
			}
		}

		/// <summary>
		/// Authenticate with server.
		/// </summary>
		private void AuthenticateWithServer(List<AuthRequest.AuthRequestGroup> creds)
		{
			telemetryService.LogLoadingEventStart("ServerInitEvent", "Server init start.");	

			// The player name argument is null when no native platform utility exists. The
			// language code comes from the localization manager set up in Execute.
			serverService.GetServerManager().Authenticate(creds, 
				nativePlatformAuthService.util == null ? null : nativePlatformAuthService.util.GetNativePlayerName(), 
				LocalizationManager.GetInstance().GetDesiredLanguageCode(),
				(AuthResponse authResponse) => 
				{
					Debug.Log("Authenticated!\n" + "Player ID=" + authResponse.playerID);

					UpdateProgressBar("GameServer");
					telemetryService.LogLoadingEventEnd("ServerInitEvent", "Server init end.");	

					// Initialize analytics only after we successfully authenticate with the server
					InitAnalytics(authResponse.playerID, () =>
						{
							// The config variant comes from an engagement request, but a value
							// stored under CONFIG_VARIANT_OVERRIDE_KEY replaces it.
							analyticsService.RequestEngagement("RequestConfigVariant", (Dictionary<string, System.Object> data) =>
								{
									System.Object configVariant = null;
									if (data != null)
									{
										data.TryGetValue("configVariant", out configVariant);
									}

									// Checked after the engagement data so the local override
									// always wins, even over a variant the service returned.
									if (PlayerPrefs.HasKey("CONFIG_VARIANT_OVERRIDE_KEY"))
									{
										configVariant = PlayerPrefs.GetString("CONFIG_VARIANT_OVERRIDE_KEY");

									}
									
									// A missing variant is sent as an empty string.
									serverService.GetServerManager().RegisterConfigVariant(configVariant == null ? string.Empty : configVariant.ToString(),
										() =>
									{
										// Both the success and the error path fetch the server
										// config with the same callbacks, so a failed variant
										// registration does not stop startup.
										gameConfigurationService.GetConfigFromServer(LoadRemoteConfigs, FailedToDownloadAnItem);
									}, 
									(string err, ErrorResponse errResponse) =>
									{
										Debug.LogErrorFormat("Error registering config variant: {0} {1} {2} {3}", err, errResponse.err, errResponse.code, errResponse.message);
										gameConfigurationService.GetConfigFromServer(LoadRemoteConfigs, FailedToDownloadAnItem);
									});
								});
						});
				}, 
				(string err, ErrorResponse errResponse) => 
				{
					// A 403 means the server refused this client. The message selects a ban popup,
					// a maintenance popup or a generic connection error, and abortCommand stops
					// further progress.
					if (errResponse.code == 403)
					{
						// Set before any popup is shown, so any callback that arrives later no
						// longer reports progress or starts the game.
						abortCommand = true;

						switch (errResponse.message)
						{
							case "ERR_UNDER_PERMANENT_BAN":
							{
								PlayerBannedPopupViewParams pbParams = new PlayerBannedPopupViewParams();
								pbParams.closedCallback = OnRestartMessageComplete;
								showPlayerBannedPopupViewSignal.Dispatch(pbParams);
							}
							break;
							case "ERR_UNDER_MAINTENANCE":
							{
								showMaintenanceModePopupSignal.Dispatch();
							}
							break;
							default:
							{
								// Other auth errors
								showConnectionErrorPopupSignal.Dispatch();
							}
							break;
						}
					}
					else
					{
						// Any status other than 403 is only logged here; no popup is shown and no
						// next step is started from this callback.
						Debug.LogError("Terminal error attempting to load server manager:\n" + err + "\n" + errResponse.err);
					}
				});
		}

		/// <summary>
		/// Server initialized, player config acquired.
		/// Loads all sorts of config files from GameConfigurationService.
		/// </summary>
		public void LoadRemoteConfigs()
		{
			// Progress reports are ignored; completion continues to GetPlayerFromServer, and any
			// failed item goes to FailedToDownloadAnItem.
			gameConfigurationService.LoadAllConfigurations(
				(progress) => {
					// Just going to wait for it to finish.
				},GetPlayerFromServer,
				FailedToDownloadAnItem);			
		}

		/// <summary>
		/// Using the acquired PlayerId get a Player bundle of their data from the server.
		/// </summary>
		private void GetPlayerFromServer()
		{
			telemetryService.LogLoadingEventStart("PlayerStateInitEvent", "Loading player data start");	
			// On success this fans out: guild loading, customer service, chat manager and asset
			// bundle manager all start from here. A failure is only logged.
			serverService.GetServerManager().GetPlayer((GetPlayerResponse getPlayerResponse) =>
			{
				// Parse GetPlayerResponse and use data to populate your player.
				playerService.PopulateFromServerResponse(getPlayerResponse);

				// With a guild the GetGuild milestone is passed when GetGuild responds. Without
				// one it is passed here, and the player update signal is dispatched at once.
				if (getPlayerResponse.guild != null)
				{
					GetGuild(getPlayerResponse.guild.id);
				}
				else
				{
					UpdateProgressBar("GetGuild");
					playerModelUpdatedSignal.Dispatch();
				}

				telemetryService.LogLoadingEventEnd("PlayerStateInitEvent", "Loading player data end");	

				UpdateProgressBar("GetPlayer");
				InitCustomerService();

				serverService.CreateChatServerManager();

				// Subscribed before the bundle manager starts, so the completion of the last base
				// bundle reaches InitAfterAssetsManager.
				OnBaseBundlesDownloadComplete += InitAfterAssetsManager;
				InitAssetBundleManager();
			},
				(string err, ErrorResponse errorResp) =>
				{
					Debug.LogError("SetupMonocleCoreCommand failed after get player: " + err + " " + errorResp.message);
				});
		}

		private void GetGuild(string id)
		{
			telemetryService.LogLoadingEventStart("PlayerGuildInitEvent", "Loading player guild start");	

			// On success the guild info goes to the player service before the player update signal
			// is dispatched; a failure is only logged, so GetGuild stays pending.
			serverService.GetServerManager().GetGuild(id, (GetGuildResponse getGuildResponse) =>
				{
					playerService.UpdateGuildInfo (getGuildResponse.guild);

					telemetryService.LogLoadingEventEnd("PlayerGuildInitEvent", "Loading player guild ends");	

					UpdateProgressBar("GetGuild");

					playerModelUpdatedSignal.Dispatch ();
				},
				(string err, ErrorResponse errorResp) =>
				{
					Debug.LogError("SetupMonocleCoreCommand: failed to fetch guild:" + err + " " + errorResp.message);
				});
		}

		protected void InitCustomerService()
		{
			telemetryService.LogLoadingEventStart("CustomerServiceInitEvent", "Customer Service init starts");	

			// Declared as null first so the lambda can refer to itself and remove its own
			// listener, which limits its effect to a single run.
			Action csInitDone = null;
			csInitDone = () =>
			{
				csService.IsInitComplete.RemoveListener(csInitDone);
				telemetryService.LogLoadingEventEnd("CustomerServiceInitEvent", "Customer Service init ends");	
				UpdateProgressBar("CustomerService");
			};
			csService.IsInitComplete.AddListener(csInitDone);
			csService.Init();
		}

		protected void InitAnalytics(string playerID, Action initCompleteCallback)
		{
			telemetryService.LogLoadingEventStart("AnalyticsInitEvent", "Analytics init start.");	
			Debug.Log("<color=green>Player ID</color> - " + playerID);

			// Removes its own listener the same way as InitCustomerService. It then marks
			// analytics loaded, passes the milestone, runs the caller's continuation and flushes
			// the queued attribution reports.
			Action analyticsInitDone = null;
			analyticsInitDone = () =>
			{
				analyticsLoaded = true;
				analyticsService.IsInitComplete.RemoveListener(analyticsInitDone);
				UpdateProgressBar("Analytics");

				// The continuation passed from AuthenticateWithServer starts the config variant
				// request and, through it, the rest of the startup chain.
				if (initCompleteCallback != null)
				{
					// this is the process which starts the main game and transitions to the FE
					initCompleteCallback.Invoke();
				}

				// delayed call now given the analytics service is online now
				waitingAnalytics.Invoke();

				// clear out the previous stack of actions
				waitingAnalytics = () => {};

				// Records a clientDevice event with an empty payload; both result callbacks are
				// empty.
				serverService.GetServerManager().RecordAnalytics("clientDevice", 
					timeService.s.time, new List<object> 
					{

					}, 
					() => {}, 
					(string err, ErrorResponse handler) =>
					{
						
					});

				telemetryService.LogLoadingEventEnd("AnalyticsInitEvent", "Analytics init end.");	

			};
			analyticsService.IsInitComplete.AddListener(analyticsInitDone);
			// Passes null analytics settings when no local configuration exists.
			analyticsService.Init(playerID, (localConfService.conf.config == null ? null : localConfService.conf.config.ddnaInfo));	
		}

		protected void InitAdjust()
		{	
			telemetryService.LogLoadingEventStart("AdjustInitEvent", "Adjust init start.");	

			// Adjust stays off when the configuration lacks an app token or environment; the
			// telemetry event is still closed so its start and end match.
			AdjustConfiguration config = localConfService.conf.config.adjustConfiguration;
			if (config == null || 
				string.IsNullOrEmpty(config.appToken) ||
				string.IsNullOrEmpty(config.environment))
			{
				Debug.LogWarning("Adjust is DISABLED");
				telemetryService.LogLoadingEventEnd("AdjustInitEvent", "Adjust init end.");		
				return;
			}

			AdjustEnvironment env;
			try
			{
				// Enum.Parse throws ArgumentException when the name is not an AdjustEnvironment
				// member; that case also disables Adjust and closes the telemetry event.
				env = (AdjustEnvironment)System.Enum.Parse(typeof(AdjustEnvironment), config.environment);
			}
			catch (System.ArgumentException)
			{
				Debug.LogWarningFormat("AdjustEnvironment {0} is not valid", config.environment);
				telemetryService.LogLoadingEventEnd("AdjustInitEvent", "Adjust init end.");		
				return;
			}

			Debug.Log("Adjust token: " + config.appToken + "  env: " + config.environment);

			// Create an AdjustConfig instance. Use your app token and current environment
			AdjustConfig aConfig = new AdjustConfig(config.appToken, env);
			// Every Adjust SDK message is forwarded to the Unity log.
			aConfig.setLogLevel(AdjustLogLevel.Verbose);
			aConfig.setLogDelegate(m => Debug.LogFormat("Adjust: {0}", m));

			aConfig.sceneName = "MonocleMainScene";

			// Attribution can arrive before the server session and analytics exist, so the report
			// is built as an action and either sent now or queued.
			aConfig.setAttributionChangedDelegate((AdjustAttribution attribution) => 
				{
					// Facebook organic installs dont have adgroup and campaign supplied so we will force it so we can
					// segment facebook organic installs properly
					bool isFbOrganic = (!string.IsNullOrEmpty(attribution.network) &&
					                    attribution.network.ToLower() == "facebook");

					// When the network is Facebook, for example "Facebook" in any letter case, ad
					// group and campaign are both recorded as "facebook" instead of the values
					// Adjust supplied.
					Action followUp = () => {
						// Log it to our analytics here
						serverService.GetServerManager().RecordAnalytics("attribution", 
               timeService.s.time, new List<object> 
               {
									"attrAdGroup", isFbOrganic ? "facebook" : attribution.adgroup,
									"attrCampaign", isFbOrganic ? "facebook" : attribution.campaign,
									"attrCreative", attribution.creative,
									"attrNetwork", attribution.network
               }, 
               () => {
								// Success, we logged the attribution with your analytics for future lookup of player 
								// attributes aligning to other analytic events
								Debug.Log("Attribution logged");
							}, 
							  (string err, ErrorResponse errorResp) =>
							  {
								Debug.LogError("Adjust attribution failed: " + err + " " + errorResp.message);
							});
					};

					// Delayed calling of on the analytic service given its async and we hit this early before a player 
					// is authenticated with facebook etc for analytics
					if (analyticsLoaded)
					{
						// Analytics already finished, so the report is sent directly instead of
						// being queued.
						Debug.Log("Analytics previously ready, firing attribution directly");
						followUp();
					}
					else
					{
						Debug.Log("Delaying attribution analytics call until analytics is initialized");
						// Appending to the multicast delegate keeps every queued report;
						// InitAnalytics invokes them in order once analytics is ready.
						waitingAnalytics += followUp;	
					}

					// When Adjust is enabled, the telemetry event ends here, when attribution
					// arrives, and not when Adjust starts.
					telemetryService.LogLoadingEventEnd("AdjustInitEvent", "Adjust init end.");	

				}, "Adjust");

			// Enable adjust
			Adjust.setEnabled(true);

			// Start adjust
			Adjust.start(aConfig);
		}

		protected void FailedToDownloadAnItem()
		{
			// Only the first failure shows the popup; later failures return here. Setting
			// abortCommand also freezes the progress bar.
			if (abortCommand)
				return;

			abortCommand = true;

			showConnectionErrorPopupSignal.Dispatch();
		}

		protected void OnRestartMessageComplete()
		{
			// Ends the retained command before asking the client to restart.
			Release();

			restartClientSignal.Dispatch();
		}

		// localization
		protected void LoadLocalizationTextAsset(string locPath, Action followUp)
		{
			telemetryService.LogLoadingEventStart("LocAssetBundlesInitEvent", "Localization init start.");	

			// Kept in a field so LocalizationLoadFailed can build the fallback URL from the same
			// path.
			localizationPath = locPath;

			// The language code "none" skips downloading; LoadLocStrings still passes the
			// milestone and continues.
			if (LocalizationManager.GetInstance().GetDesiredLanguageCode().Equals("none"))
			{
				// Don't go loading Localization CSV boards
				LoadLocStrings(string.Empty, followUp);
			}
			else
			{
				string locFilename = LocalizationManager.GetInstance().GetFilenameForDesiredLanguage();

				S3Loader s3Loader = GameObject.Instantiate(Resources.Load("S3Loader", typeof(S3Loader))) as S3Loader;
				s3Loader.transform.parent = contextView.transform;

				string url = localizationPath + locFilename;

				// A failure tries the English file instead, so both outcomes end in LoadLocStrings
				// and the followUp.
				s3Loader.LoadFromS3(url, (string text) => {
					LoadLocStrings(text, followUp);
				}, (string text) => {
					LocalizationLoadFailed(text, followUp);
				});
			}
		}

		protected void LoadLocStrings(string locText, Action followUp)
		{
			// Empty text loads nothing but still passes the LocalizationBundles milestone and
			// calls followUp.
			if (!string.IsNullOrEmpty(locText))
			{
				LocalizationManager.GetInstance().LoadStringsFromCsvText(locText, true, true);
			}

			UpdateProgressBar("LocalizationBundles");
			telemetryService.LogLoadingEventEnd("LocAssetBundlesInitEvent", "Localization init end.");	

			followUp();
		}

		protected void LocalizationLoadFailed(string errorText, Action followUp)
		{
			// Attempt to load English as a safe fallback
			SystemLanguage fallback = SystemLanguage.English;

			// The file name is built from the language code at SystemLanguage.English's index in
			// GameConstants.SYSTEM_LANGUAGE_CODES.
			string fallbackLocFilename = "strings_" + GameConstants.SYSTEM_LANGUAGE_CODES[(int)fallback] + ".csv";
			Debug.Log("Fallback System language index is " + fallback +", name is " + fallbackLocFilename);

			string url = localizationPath + fallbackLocFilename;

			// This loader is given no failure callback, so a failed fallback download has no
			// handler here.
			LoadTextFileFromS3(url, (string text) => {
				LoadLocStrings(text, followUp);
			});
		}

		// End localization

		protected void CreateBundleMilestones()
		{
			List<string> targetCharAssetBundles = null;
			// Chooses the same character bundle list as LoadCardAssetBundles, so each bundle
			// queued there has a matching milestone. Any unlisted mode is treated as None.
			switch (assetBundleRules.charAssetBundlePreloadMode)
			{
				default:
				case AssetBundleRulesModel.CharacterAssetBundlePreloadMode.None:
				{
					targetCharAssetBundles = new List<string>();
				}
				break;
				case AssetBundleRulesModel.CharacterAssetBundlePreloadMode.PreloadAll:
				{
					targetCharAssetBundles = assetBundleRules.allCharAssetBundleNames;
				}
				break;
				case AssetBundleRulesModel.CharacterAssetBundlePreloadMode.PreloadSelect:
				{
					targetCharAssetBundles = assetBundleRules.selectCharAssetBundleNames;
				}
				break;
			}

			// The real bundle count replaces the placeholder padding in the progress total.
			int bundleMilestoneCounter = assetBundleRules.baseAssetBundleNames.Count + targetCharAssetBundles.Count;
			// The padding kept in the total is capped by the real count. For example, with padding
			// 100, 3 base bundles and 2 character bundles, the new padding is 5.
			int newPadding = Math.Min(bundleMilestoneCounter, currentAssetBundlePadding);

			for (int i = 0; i < assetBundleRules.baseAssetBundleNames.Count; i++)
			{
				milestones.Add("Bundle:" + assetBundleRules.baseAssetBundleNames[i]);
			}

			for (int i = 0; i < targetCharAssetBundles.Count; i++)
			{
				milestones.Add("Bundle:" + targetCharAssetBundles[i]);
			}

			// Continuing the example, a total of 119 becomes 119 - 100 + 5 = 24. Turning the flag
			// off stops UpdateProgressBar from adding the old padding to the remaining count.
			totalNumberOfMilestones -= currentAssetBundlePadding;
			totalNumberOfMilestones += newPadding;
			useAssetBundleMilestonePadding = false;

			// store off the loading padding for next time
			PlayerPrefs.SetInt(FAKE_BUNDLE_KEY, bundleMilestoneCounter);
		}

		protected void LoadBaseAssetBundles()
		{
			// Shared by every handler created in the loop, so the handler that brings it to zero
			// finishes the base group. With an empty list no handler exists and nothing here
			// passes BaseBundles.
			int numOfRemainingBundles = assetBundleRules.baseAssetBundleNames.Count;
			List<AsyncBundlesQueueItem> queueItems = new List<AsyncBundlesQueueItem>();
			foreach (string assetBundleName in assetBundleRules.baseAssetBundleNames)
			{
				// Local variables captured in the lamba function below
				Action<UnityEngine.Object> assetLoadedHandler = (UnityEngine.Object asset) => 
				{
					UpdateProgressBar("Bundle:" + assetBundleName);

					// Each bundle passes its own "Bundle:" milestone; the last one also passes
					// BaseBundles and raises OnBaseBundlesDownloadComplete.
					numOfRemainingBundles--;
					if (numOfRemainingBundles == 0)
					{
						UpdateProgressBar("BaseBundles");
						telemetryService.LogLoadingEventElapsed("StartupLoadingEvent", "Completed base assetbundle downloading.");
						OnBaseBundlesDownloadComplete();
					}
				};

				Action<float> progressHandler = (float progress) => 
				{
				};

				Action failedHandler = FailedToDownloadAnItem;
				// Base bundles are queued with false as the last argument and card bundles with
				// true; any bundle failure goes to FailedToDownloadAnItem.
				queueItems.Add(new AsyncBundlesQueueItem(assetBundleName, assetLoadedHandler, progressHandler, failedHandler, false));
			}
			// Items are only collected here; ProcessBundleQueue hands them to the assets service.
			assetBundleQueueList.AddRange(queueItems);
		}

		protected void LoadCardAssetBundles()
		{
			List<string> targetCharAssetBundles = null;
			// None, or any unlisted mode, passes CardBundles at once and queues nothing; the other
			// modes pick the full or the selected character list.
			switch (assetBundleRules.charAssetBundlePreloadMode)
			{
				default:
				case AssetBundleRulesModel.CharacterAssetBundlePreloadMode.None:
				{
					Debug.LogFormat("[{0}] Skipping card preloading.", GetType().Name);
					UpdateProgressBar("CardBundles");
				}
				break;
				case AssetBundleRulesModel.CharacterAssetBundlePreloadMode.PreloadAll:
				{
					targetCharAssetBundles = assetBundleRules.allCharAssetBundleNames;
				}
				break;
				case AssetBundleRulesModel.CharacterAssetBundlePreloadMode.PreloadSelect:
				{
					targetCharAssetBundles = assetBundleRules.selectCharAssetBundleNames;
				}
				break;
			}

			if (targetCharAssetBundles != null)
			{
				int numOfRemainingBundles = targetCharAssetBundles.Count;  
				List<AsyncBundlesQueueItem> queueItems = new List<AsyncBundlesQueueItem>();
				for (int i = 0; i < targetCharAssetBundles.Count; i++)
				{

					// Local variables captured in the lamba function below
					string assetBundleName = targetCharAssetBundles[i];
					// The bundle name is copied into a local inside the loop, so each handler
					// reports its own bundle and not the value of i at the time it runs.
					Action<UnityEngine.Object> assetLoadedHandler = (UnityEngine.Object asset) => 
					{
						UpdateProgressBar("Bundle:" + assetBundleName);

						numOfRemainingBundles--;
						// The counter is shared by all card handlers; the one that brings it to
						// zero or below passes CardBundles.
						if (numOfRemainingBundles <= 0)
						{
							telemetryService.LogLoadingEventElapsed("StartupLoadingEvent", "Completed all card assetbundle downloading.");
							UpdateProgressBar("CardBundles");
						}
					};

					Action failedHandler = FailedToDownloadAnItem;
					Action<float> progressHandler = (float progress) => {};

					queueItems.Add(new AsyncBundlesQueueItem(assetBundleName, assetLoadedHandler, progressHandler, failedHandler, true));
				}
				assetBundleQueueList.AddRange(queueItems);
			}
		}

		protected void LoadStoreVariants()
		{
			// store variants
			string variantName = string.Empty;

			telemetryService.LogLoadingEventStart("StoreVariantsInitEvent", "Store variants init starts");

			// Uses the variant from the engagement response. Without a storeVariant entry, or when
			// its value is not a string, the name passed on is empty or null.
			analyticsService.RequestEngagement("RequestStoreConfig", (Dictionary<string, System.Object> parameters) =>
				{
					if (parameters != null && parameters.ContainsKey("storeVariant"))
					{
						variantName = parameters["storeVariant"] as string;
					}

					// The milestone is passed only once the engagement callback runs.
					storeDefinitionService.ApplyStoreVariant(variantName);

					UpdateProgressBar("StoreVariantsInit");

					telemetryService.LogLoadingEventEnd("StoreVariantsInitEvent", "Store variants init ends");
				});
		}

		protected void LoadFtueVariants()
		{
			// A variant already recorded in tutorial progress is reused without asking analytics;
			// only a null result triggers a request.
			string ftueVariantName = ftueManagerService.GetVariantNameFromFtueProgress();
			if (ftueVariantName == null)
			{
				telemetryService.LogLoadingEventStart("FTUEVariantsInitEvent", "FTUE variants init starts");

				// request variant
				analyticsService.RequestEngagement("RequestFtueConfig", (Dictionary<string, System.Object> parameters) =>
					{
						if (parameters != null && parameters.ContainsKey("ftueVariant"))
						{
							// A missing ftueVariant entry sets the variant to null, and the
							// milestone is passed in either case.
							ftueManagerService.SetFtueVariant(parameters["ftueVariant"] as string);
						}
						else
						{
							ftueManagerService.SetFtueVariant(null);
						}

						UpdateProgressBar("FtueVariantsInit");

						telemetryService.LogLoadingEventEnd("FTUEVariantsInitEvent", "FTUE variants init ends");
					});
			}
			else
			{
				ftueManagerService.SetFtueVariant(ftueVariantName);

				UpdateProgressBar("FtueVariantsInit");
			}
		}

		private void InitMoPub()
		{
			telemetryService.LogLoadingEventStart("MopubInitEvent", "MOPUB init starts");

			// Initialize your rewarded videos on start
			Debug.LogFormat("{0}Initializing rewarded videos", "<color=#A9C3E5>MoPub Ads</color>: ");

			// Rewarded video setup runs only when the configuration has an ad unit; either way the
			// MoPub milestone is passed.
			if (localConfService.conf.config.GetRewardedVideoAdUnit() != null)
			{
				LoadPluginsForAdUnits(new string[] { localConfService.conf.config.GetRewardedVideoAdUnit() });

				MoPub.initializeRewardedVideo();
				Debug.LogFormat("{0}Rewarded videos initialized", "<color=#A9C3E5>MoPub Ads</color>: ");

				string rewardedVideoAdUnit = playerService.gameConfigurationService.localConfService.conf.config.GetRewardedVideoAdUnit();
				// An ad is requested only when no rewarded video is already available for that
				// unit.
				if (!string.IsNullOrEmpty(rewardedVideoAdUnit) && !MoPub.hasRewardedVideo(rewardedVideoAdUnit))
				{
					MoPub.requestRewardedVideo(rewardedVideoAdUnit);
				}
			}
			else
			{
				Debug.LogFormat("{0}Mopub available but no units to show in config data", "<color=#A9C3E5>MoPub Ads</color>: ");
			}

			UpdateProgressBar("MoPub");

			telemetryService.LogLoadingEventEnd("MopubInitEvent", "MOPUB init ends");
		}

		private void LoadPluginsForAdUnits(string[] units)
		{
			MoPub.loadRewardedVideoPluginsForAdUnits(units);
		}

		protected void LoadTextFileFromS3(string url, Action<string> completeCallback)
		{
			// A new loader object is created for each download and parented under the context
			// view.
			S3Loader s3Loader = GameObject.Instantiate(Resources.Load("S3Loader", typeof(S3Loader))) as S3Loader;
			s3Loader.transform.parent = contextView.transform;

			s3Loader.LoadFromS3(url, completeCallback);
		}

		protected void InitAssetBundleManager ()
		{
			// need to create our asset bundle manager at this point in the load cycle
			var abmInit = AssetBundleManagerInitializer.CreateInstance(contextView.transform);
			// The rules must be read before followUp runs, because the bundle methods it calls
			// read assetBundleRules.
			assetBundleRules = assetBundleRulesService.GetAssetBundleRules();

			// Runs when the bundle manager finishes initializing. The order matters: milestones
			// are added before any bundle can complete and remove them, and the queue is cleared,
			// filled with base and card bundles, and then handed over as one batch.
			Action followUp = () =>
			{
				telemetryService.LogLoadingEventStart("StartupLoadingEvent", "Start assetbundle downloading.");
				CreateBundleMilestones();
				PrepareBundleQueue(); 
				LoadBaseAssetBundles();
				LoadCardAssetBundles();
				ProcessBundleQueue(); 
				// InitLeftovers runs once the localization strings are loaded.
				LoadLocalizationTextAsset(gameConfigurationService.GetLocalizationPath(), InitLeftovers);

				// after this last line we are finished with the core loading milestones for this initial scene
				UpdateProgressBar("AssetBundleManager");
			};

			// Used simply to kick off initialize of AssetBundleManager
			string baseUrl = gameConfigurationService.GetAssetBundlePath();
			string version = gameConfigurationService.GetAssetBundleVersion();
			List<string> embeddedList = gameConfigurationService.GetEmbeddedAssetBundlesList();

			// The flag from ftueManagerService.IsInAnyPhase is passed with the bundle path,
			// version and embedded bundle list.
			abmInit.Initialize(baseUrl, version, embeddedList, ftueManagerService.IsInAnyPhase(), followUp);
			// GameConfigurations is passed right after the initialize call, without waiting for
			// followUp.
			UpdateProgressBar("GameConfigurations");
		}

		protected void PrepareBundleQueue()
		{
			assetBundleQueueList.Clear();
		}

		protected void ProcessBundleQueue ()
		{
			// The queue is copied to an array before being cleared, so the assets service gets its
			// own array.
			assetsMgtService.AsyncBundleQueue(assetBundleQueueList.ToArray());
			assetBundleQueueList.Clear();
		}

		private void InitStorePurchasingService ()
		{
			telemetryService.LogLoadingEventStart("PurchaseServiceInitEvent", "Purchase service starts");	

			// Revenue recognition
			storePurchasingService.Initialize();
			// The milestone is passed right after Initialize returns.
			UpdateProgressBar("PurchaseService");

			telemetryService.LogLoadingEventEnd("PurchaseServiceInitEvent", "Purchase service ends");	
		}

		// Called when the localization bundle is completely loaded,
		// Whenever the localization changes the store should refreshed, and this is where the first one is triggered.
		private void InitLeftovers()
		{
			LoadStoreVariants();

			// RevenueRecognition is passed before the purchasing service starts.
			UpdateProgressBar("RevenueRecognition");
			InitStorePurchasingService();

			// Show terms of service
			ConfirmTOS();
		}

		/// <summary>
		/// Runs when the last base bundle loads, because GetPlayerFromServer subscribes it to
		/// OnBaseBundlesDownloadComplete.
		/// </summary>
		private void InitAfterAssetsManager()
		{
			LoadFtueVariants();
			InitMoPub();
		}

		protected void ConfirmTOS()
		{
			// The popup is shown only when the config enables it and no TOS_AGREEMENT_KEY
			// agreement is stored. It passes no milestone, so it does not delay the game start.
			if (localConfService.conf.config.enableTOSPanel && 
				!PlayerPrefs.HasKey("TOS_AGREEMENT_KEY"))
			{
				showTermsOfServicePopupViewSignal.Dispatch();
			}
		}

		/// <summary>
		/// Removes a finished milestone, recomputes currentProgress and lets
		/// UpdateMilestoneProgress decide whether the game can start. A null or empty name only
		/// refreshes the bar.
		/// </summary>
		protected void UpdateProgressBar(string milestonePassed = null)
		{
			if (!String.IsNullOrEmpty(milestonePassed))
			{
				// Removes only the first matching entry; a name not in the list changes nothing.
				milestones.Remove(milestonePassed);
			}

			float  totalBundles= totalNumberOfMilestones;
			float  remainingBundles = milestones.Count;

			// Until the real bundle count is known, the placeholder padding counts as unfinished
			// work.
			if (useAssetBundleMilestonePadding)
			{
				remainingBundles += currentAssetBundlePadding;
			}

			// For example, with 119 total and 18 names left plus 100 padding, progress is 1 -
			// 118/119, about 0.008.
			currentProgress = 1 - (remainingBundles / totalBundles);

			UpdateMilestoneProgress();
		}
	}
}
