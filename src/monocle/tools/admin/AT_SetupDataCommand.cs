/*
 * Runs the admin tool's startup loading as one retained command that finishes only when its list
 * of named milestones is empty. Execute starts localization, lists three milestones and requests
 * the local configuration. When that arrives, two milestones are cleared and the game
 * configuration is fetched from the server and loaded; then the asset bundle manager is started
 * and the last milestone is cleared. Every clearing passes through UpdateProgressBar, which
 * dispatches completion and releases the command once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using strange.extensions.command.impl;
using UnityEngine;

using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;
using AssetBundles;

namespace jalvabex.prirovex.monocle.tools.admin {
	// This sets up all the data loaders. No command is called when data is loaded as it can end up quite asynchronous and over already loaded data
	public class AT_SetupDataCommand : Command { 
		protected float currentProgress;
		protected int totalNumberOfMilestones;
		/// <summary>
		/// Names of the loading steps still pending. Removing a name that is absent changes
		/// nothing, and an empty list means setup is done.
		/// </summary>
		protected List<string> milestones = new List<string>();
		/// <summary>
		/// Reused for every progress log line and cleared before each message.
		/// </summary>
		protected StringBuilder notifyWaitLog = new StringBuilder (256);

		[Inject]
		public GameConfigurationService gameConfigurationService{ get; set; }

		[Inject]
		public AssetBundleRulesService assetBundleRulesService{ get; set; }

		[Inject]
		public IServerService serverService{ get; set; }

		[Inject]
		public ILocalConfigService localConfService{ get; set; }

		[Inject]
		public TimeService timeService { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public LocalConfigurationLoadedSignal localConfLoadedSignal { get; set; }

		[Inject]
		public AT_SetupDataSignal startSetupSignal { get; set; }

		[Inject]
		public AT_SetupDataCompleteSignal setupCompleteSignal { get; set; }

		[Inject(strange.extensions.context.api.ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView {get;set;}

		private string localizationPath;
		/// <summary>
		/// Number of base bundle loaders still running; each completion callback decrements it.
		/// </summary>
		private int baseAssetBundlesLoadingCount;
	
		private AssetBundleRulesModel assetBundleRules;
		private AuthResponse authResponse;

		public override void Execute() {
			// Keeps the command alive after Execute returns, since completion arrives through
			// callbacks; OnReady releases it.
			Retain ();

			Debug.Log ("AT_SetupDataCommand:Execute");

			// Load strings first
			LocalizationManagerInitializer locInitializer = GameObject.Instantiate( Resources.Load("LocalizationManagerInitializer", typeof(LocalizationManagerInitializer)) ) as LocalizationManagerInitializer;
			// Parented under the context view, like the bundle and S3 loaders below.
			locInitializer.transform.parent = contextView.transform;
			locInitializer.Initialize();
		
			milestones.Clear ();
			milestones.Add ("GameServer");
			milestones.Add ("GameConfigurations");
			milestones.Add ("LocalConfiguration");

			totalNumberOfMilestones = milestones.Count;

			// The listener is added before loading starts, so a dispatch that happens during
			// LoadLocalConfigs is not missed.
			localConfLoadedSignal.AddListener (OnLocalConfigurationsLoaded);
			localConfService.LoadLocalConfigs ();
		}
			
		public void OnLocalConfigurationsLoaded () {
			Debug.Log ("Local configs initialized");
			// GameServer is cleared together with the local configuration, leaving only
			// GameConfigurations, so the log reads "waiting on GameConfigurations".
			milestones.Remove ("LocalConfiguration");
			milestones.Remove ("GameServer");
			UpdateProgressBar();
			gameConfigurationService.GetConfigFromServer(OnGetConfigurationSuccess);
		}

		public void OnGetConfigurationSuccess(){
			// Only the completion callback moves setup forward; the progress callback and the
			// other callback do nothing.
			gameConfigurationService.LoadAllConfigurations(progress => {
			}, () => {
				// all assets loaded
				LoadGameConfigurationsComplete();
			}, () => {
			});
		}

		/// <summary>
		/// Completion check behind every milestone change: it logs the names still pending or, once
		/// the list is empty, hands over to OnReady.
		/// </summary>
		public void MilestoneProgressHasBeenMade () {
			notifyWaitLog.Clear();
			// The localization callback reports progress only while milestones remain, so
			// completion is dispatched and Release called once.
			if (milestones.Count <= 0) {
				notifyWaitLog.Append("Milestones Complete");
				Debug.Log(notifyWaitLog.ToString());
				OnReady();
			}
			else
			{
				notifyWaitLog.Append("MilestoneProgressHasBeenMade: waiting on ");
				foreach (string itemdone in milestones) {
					notifyWaitLog.Append(itemdone + " ");
				}
				Debug.Log(notifyWaitLog.ToString());
			}
		}
			
		/// <summary>
		/// Dispatches completion before releasing, so listeners run while the command is still
		/// retained.
		/// </summary>
		protected void OnReady() {
			setupCompleteSignal.Dispatch();
			Release();
		}
			
		protected void LoadCardAssetBundles( List<string> assetBundleNames ) {
			// Preload Card Asset Bundles
			int numBundles = assetBundleNames.Count;
			// Every closure shares numBundles, which counts down from the list size. For example,
			// with 2 names the second completion reaches 0 and removes CardBundles. An empty list
			// creates no loaders and never removes it.
			for(int b=0; b<assetBundleNames.Count; b++) {
				LoadAllAssetsForAssetBundle assetBundle = GameObject.Instantiate( Resources.Load("LoadAllAssetsForAssetBundle", typeof(LoadAllAssetsForAssetBundle)) ) as LoadAllAssetsForAssetBundle;
				assetBundle.transform.parent = contextView.transform;
				assetBundle.assetBundleName = assetBundleNames[b];
				assetBundle.completeCallback = ()=>{
					numBundles--;
					if(numBundles <= 0){
						milestones.Remove("CardBundles");
						UpdateProgressBar();
					}
				};
				assetBundle.progressCallback = (float progress)=>{
				};
			}
		}
			
		protected void LoadLocalizationTextAsset( string locPath ) {
			localizationPath = locPath;
      		// The language code "none" skips the download and completes with empty text, which
      		// still clears the localization milestone.
      		if(LocalizationManager.GetInstance().GetDesiredLanguageCode().Equals("none")) {
         		LocalizationLoadComplete(string.Empty);
      		} else {
				string locTextFilename = LocalizationManager.GetInstance().GetFilenameForDesiredLanguage();
				S3Loader s3Loader = GameObject.Instantiate( Resources.Load("S3Loader", typeof(S3Loader)) ) as S3Loader;
				s3Loader.transform.parent = contextView.transform;
				string assetPath = localizationPath + locTextFilename;
				s3Loader.LoadFromS3( assetPath, LocalizationLoadComplete, LocalizationLoadFailed );
      		}
		}

		protected void LocalizationLoadFailed( string errorText ) {
			Debug.Log( "LocalizationLoadFailed "+ errorText );
			SystemLanguage sysLang = SystemLanguage.English;
			// Falls back to the English file: "strings_" plus its code from SYSTEM_LANGUAGE_CODES
			// plus ".json", under the same path.
			string locFilename = "strings_" + GameConstants.SYSTEM_LANGUAGE_CODES[(int)sysLang] + ".json";
			Debug.Log( "Fallback System language index is "+ sysLang +", name is "+ locFilename );

			string assetPath = localizationPath + locFilename;
			LoadTextFileFromS3( assetPath, LocalizationLoadComplete );
		}
			
		protected void LocalizationLoadComplete( string locText ) {
			if(!string.IsNullOrEmpty(locText)) {
				LocalizationManager.GetInstance().LoadStringsFromCsvText( locText, true, true);
			}
			// The milestone is cleared whether or not any text was loaded.
			milestones.Remove("LocalizationBundles");
			UpdateProgressBar();
		}
			
		protected void LoadBaseAssetBundles(List<string> baseAssetBundleNames) {
			foreach (string assetBundleName in baseAssetBundleNames)
			{
				LoadAllAssetsForAssetBundle baseAssetBundle = GameObject.Instantiate(Resources.Load<LoadAllAssetsForAssetBundle>("LoadAllAssetsForAssetBundle"));
				baseAssetBundlesLoadingCount++;
				baseAssetBundle.transform.parent = contextView.transform;
				baseAssetBundle.assetBundleName = assetBundleName;
				baseAssetBundle.completeCallback = LoadStoreAssetBundlesComplete;
				baseAssetBundle.progressCallback = null;
			}
		}
			
		protected void LoadStoreAssetBundlesComplete() {
			// Pre-decrement: with three bundles the count goes 3, 2, 1, 0, and only the third
			// completion clears BaseBundles.
			if(--baseAssetBundlesLoadingCount == 0) {
				milestones.Remove("BaseBundles");
				UpdateProgressBar();
			}
		}
			
		protected void LoadTextFileFromS3(string url, Action<string> completeCallback){
			S3Loader s3Loader = GameObject.Instantiate( Resources.Load("S3Loader", typeof(S3Loader)) ) as S3Loader;
			s3Loader.transform.parent = contextView.transform;
			s3Loader.LoadFromS3(url, completeCallback, null);
		}
			
		protected void LoadGameConfigurationsComplete() {
			AssetBundleManagerInitializer initializer = AssetBundleManagerInitializer.CreateInstance(this.contextView.transform);
			assetBundleRules = assetBundleRulesService.GetAssetBundleRules();
			// With null rules the callback is a no-op. Otherwise it only reports progress, while
			// milestones remain.
			var locBundleLoadedAction = (Action)( () => {});;
			if (assetBundleRules != null) {
				locBundleLoadedAction = (Action)(() => {
					Debug.Log("ABMI starting");

					Debug.Log("ABMI loaded localization text");
					if (milestones.Count > 0) {
						UpdateProgressBar();
					}
				});
			}
			initializer.Initialize (
				gameConfigurationService.GetAssetBundlePath(), 
				String.Empty,
				new List<string>(),
				true,
				locBundleLoadedAction
			);

			// OnLocalConfigurationsLoaded has already removed the other two milestones, so this
			// removal empties the list and the following call completes setup.
			milestones.Remove("GameConfigurations");
			UpdateProgressBar();
		}
		
		/// <summary>
		/// Draws nothing itself; it only forwards to the milestone check.
		/// </summary>
		protected void UpdateProgressBar(){
			MilestoneProgressHasBeenMade();
		}
	}
}
