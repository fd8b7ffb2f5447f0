/*
 * Loads the game definition texts in two steps and hands each one to its data-driven rule or
 * catalog service. GetConfigFromServer must run first: it records the server's version, the asset
 * bundle and localization paths, and the list of definitions, each with a URL and a version.
 * LoadAllConfigurations then takes each definition from a cached local file when PlayerPrefs holds
 * a matching version and the file exists, and otherwise downloads it through an S3Loader and
 * caches it. Every text that arrives goes through PopulateDownloadedTexts, which reports the first
 * half of the progress. When its countdown reaches zero, PopulateConfigurationServices parses each
 * text into its service, reports the second half and calls the success callback. The feature flag
 * getters read the local config service instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.context.api;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
/// <summary>
///
/// Main configuration service
///
/// Data driven services used are in /Assets/Scripts/Services/MonocleDataDriven
///
/// Dependency injection container StrangeIoC is used in the game. 101 of
/// StrangeIoC can help you get up to speed with it if needed
///
/// </summary>
public class GameConfigurationService
{
    /// <summary>
    /// Keyed by definition type, so a repeated id in the server response overwrites the earlier
    /// entry and counts once.
    /// </summary>
    public Dictionary<GameDefsType, GameDefsInfo> currentGameDefinitions = new Dictionary<GameDefsType, GameDefsInfo>();
    /// <summary>
    /// Raw text of each definition, keyed by type. It is filled during LoadAllConfigurations, read
    /// by PopulateConfigurationServices, and cleared at the start of every load.
    /// </summary>
    public Dictionary <GameDefsType, string> downloadedTexts = new Dictionary <GameDefsType, string>();

    /// <summary>
    /// Scene root injected by StrangeIoC; LoadTextFileFromS3 parents each new loader under it.
    /// </summary>
    [Inject(ContextKeys.CONTEXT_VIEW)]
    public GameObject contextView { get; set; }

    [Inject]
    public IServerService serverService { get; set; }
    [Inject]
    public ILocalConfigService localConfService { get; set; }

    [Inject]
    public StoreDefinitionService storeDefinitionService { get; set; }

    [Inject]
    public CardDefinitionService cardDefinitionService { get; set; }

    [Inject]
    public EventDefinitionsService eventDefinitionsService { get; set; }

    [Inject]
    public PlayerRulesService playerRulesService { get; set; }

    [Inject]
    public GuildRulesService guildRulesService { get; set; }

    [Inject]
    public CardRulesService cardRulesService { get; set; }

    [Inject]
    public CampaignsService campaignService { get; set; }

    [Inject]
    public EquipmentRulesService equipmentRulesService { get; set; }

    [Inject]
    public PvPRulesService pvpRulesService { get; set; }

	[Inject]
	public QuestRulesService questRulesService { get; set; }

    [Inject]
    public QuestDefinitionService questDefinitionService { get; set; }

    [Inject]
    public AssetBundleRulesService assetBundleRulesService { get; set; }

    [Inject]
    public SetRulesService setRulesService { get; set; }

    [Inject]
    public TagRulesService tagRulesService { get; set; }

    [Inject]
    public FtueRulesService ftueRulesService { get; set; }

    [Inject]
    public IslandPvPRulesService islandPvpRulesService { get; set; }

    [Inject]
    public SharedLootService sharedLootService { get; set; }

    [Inject]
    public NewConfVersionAvailableSignal newVersionSignal { get; set; }

    [Inject]
    public FtueManagerService ftueManagerService { get; set; }

    [Inject]
    public DailyRewardsRulesService dailyRewardsRulesService { get; set; }

    [Inject]
    public GameRulesService gameRulesService { get; set; }

    /// <summary>
    /// Counts down as each text arrives; reaching zero triggers parsing. Reset to the number of
    /// definitions at the start of each LoadAllConfigurations.
    /// </summary>
    int configurationCount;
    /// <summary>
    /// Texts handled so far in the current phase. It counts up while texts arrive, then is reset to
    /// zero and counts up again while they are parsed.
    /// </summary>
    int partialProgressCount;

    /// <summary>
    /// Version from the last successful GetConfigFromServer; it is copied to version only when
    /// parsing starts.
    /// </summary>
    public string lastVersionFromServer { get; set; }
    /// <summary>
    /// Version of the definitions that were last parsed into the services.
    /// </summary>
    public string version { get; set; }
    public string assetBundleVersion { get; set; }
    public string assetBundlePath { get; set; }
    public string localizationPath { get; set; }

    /// <summary>
    /// Stored by LoadAllConfigurations and used later by the asynchronous download and parsing
    /// steps, so each new call replaces the callbacks of any earlier call.
    /// </summary>
    Action <float> partialProgressCallback;
    Action successCallback;
    Action failureCallback;

    static ServerManager.ErrorResponseHandler errorResponseHandler;

    /// <summary>
    /// Get current config and start downloading all configs from the server (s3 buckets)
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="failureCallbackIn">Runs instead of the callback when the server answers an error.</param>
    public void GetConfigFromServer(Action callback = null, Action failureCallbackIn = null)
    {
        // Overwrites the paths and definition list on every success; on failure nothing is changed
        // and only the failure callback runs.
        serverService.GetServerManager().GetCurrentConfiguration((GetConfigurationResponse response) =>
            {
                // Only the Android asset bundle fields of the response are kept.
                lastVersionFromServer = response.version;
                assetBundlePath = response.androidAssetBundlePath;
                assetBundleVersion = response.androidAssetBundleVersion;
                localizationPath = response.localizationPath;

                currentGameDefinitions.Clear();
                // This count is overwritten with the dictionary size when LoadAllConfigurations
                // starts.
                configurationCount = 0;
                foreach (GameDefsInfo gameDefinition in response.gameDefs)
                {
                    currentGameDefinitions[gameDefinition.id] = gameDefinition;

                    configurationCount++;
                }
                if (callback != null) callback();        
            }, (string httpError, ErrorResponse errResp) => 
            {
                Debug.LogErrorFormat("Http Error: {0}, ErrResp: {1}", httpError, (errResp == null ? "<none>" : errResp.err));
                if (failureCallbackIn != null) failureCallbackIn();
            });  
    }

    public string GetAssetBundlePath()
    {
        return assetBundlePath; 
    }

    public string GetAssetBundleVersion()
    {
        return assetBundleVersion;  
    }

    public string GetLocalizationPath()
    {
        return localizationPath;  
    }

    /// <summary>
    /// Load all config files from the servers
    /// </summary>
    public void LoadAllConfigurations(Action<float> partialProgressCallbackIn, Action successCallbackIn, Action failureCallbackIn)
    {
        partialProgressCallback = partialProgressCallbackIn;
        successCallback = successCallbackIn;
        failureCallback = failureCallbackIn;
        downloadedTexts.Clear();
        // Taken from the dictionary, so it equals the number of PopulateDownloadedTexts calls
        // needed when every text arrives.
        int totalConfigCount = currentGameDefinitions.Count;
        configurationCount = totalConfigCount;
        partialProgressCount = 0;
        // Cached files are read synchronously inside this loop, so if every definition is cached,
        // parsing and the success callback run before this method returns. With no definitions,
        // neither callback runs.
        foreach (KeyValuePair<GameDefsType, GameDefsInfo> gameDef in currentGameDefinitions)
        {
            bool needToDownload = true;

            //Check for the file on the local drive
            string[] urlSegments = gameDef.Value.url.Split('/');
            // The cache file name is the last URL segment; a URL ending in defs/cards.json is
            // cached as cards.json in the persistent data folder.
            string FileName = urlSegments[urlSegments.Length - 1];
            string fileNameWithPath = Path.Combine(Application.persistentDataPath, FileName);
            Debug.Log("File name with load path: " + fileNameWithPath);

            // The saved version is stored under the type's name. A cached file is used only when
            // that saved version equals the server's version and the file is still present.
            if (PlayerPrefs.HasKey(gameDef.Value.id.ToString()))
            {
                string savedVer = PlayerPrefs.GetString(gameDef.Value.id.ToString());
                if (savedVer.Equals(gameDef.Value.version) && (File.Exists(fileNameWithPath))) //check is file in the file system on device
                {
                    needToDownload = false;
                }
            }

            if (needToDownload)
            {
                // Each download creates its own loader and completes later; the lambda captures
                // this iteration's entry and file path.
                LoadTextFileFromS3(gameDef.Value.url, (string textContents) =>
                {
                    // The text is registered before its version and file are saved. If it is the
                    // last text, parsing and the success callback run before its cache is written.
                    PopulateDownloadedTexts(gameDef.Key, textContents);

                    PlayerPrefs.SetString(gameDef.Key.ToString(), gameDef.Value.version);
                    File.WriteAllText(fileNameWithPath, textContents);
                }, (string error) =>
                {
                    // A failed download never calls PopulateDownloadedTexts, so the countdown
                    // cannot reach zero, and parsing and the success callback do not run for this
                    // load.
                    failureCallback();
                });
            }
            else
            {
                string textContents = File.ReadAllText(fileNameWithPath);
                PopulateDownloadedTexts(gameDef.Key, textContents);
            }
        }
    }

    public void PopulateDownloadedTexts(GameDefsType gameDefType, string textContents)
    {
        // Add throws if the same type arrives twice in one load, since this dictionary is cleared
        // only when LoadAllConfigurations starts.
        downloadedTexts.Add(gameDefType, textContents);

        configurationCount--;
        partialProgressCount++;
        // Downloads fill the first half of the progress range. With 4 definitions, the second text
        // reports 0.5 * 2 / 4 = 0.25 and the last reports 0.5. Multiplying by the float first
        // avoids integer division.
        partialProgressCallback(0.5f * partialProgressCount / currentGameDefinitions.Count);

        if (configurationCount <= 0)
        {
            PopulateConfigurationServices();
        }
    }

    /// <summary>
    /// Parse all downloaded text files in data-driven classes
    /// </summary>
    public void PopulateConfigurationServices()
    {
        // The server manager's ConfigurationVersion is set to the version fetched by
        // GetConfigFromServer before any text is parsed.
        version = lastVersionFromServer;
        serverService.GetServerManager().ConfigurationVersion = version;

        int totalConfigCount = downloadedTexts.Count;
        partialProgressCount = 0;
        // Texts are read in the dictionary's enumeration order, not the server's list order. Each
        // Read receives the version recorded for that type in currentGameDefinitions.
        foreach (KeyValuePair<GameDefsType, string> textContents in downloadedTexts)
        {
            // Types without a case here are not read but still advance the progress.
            switch (textContents.Key)
            {
                case GameDefsType.STORE_CATALOG:
                    storeDefinitionService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
                case GameDefsType.CARD_CATALOG:
                    cardDefinitionService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.PLAYER_RULES:
                    playerRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.CARD_RULES:
                    cardRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
                case GameDefsType.CAMPAIGN_CATALOG:
                    campaignService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
				case GameDefsType.QUEST_RULES:
					questRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
					break; 
                case GameDefsType.QUEST_CATALOG:
                    questDefinitionService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
                case GameDefsType.GUILD_RULES:
                    guildRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
                case GameDefsType.EQUIPMENT_RULES:
                    equipmentRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
                case GameDefsType.PVP_RULES:
                    pvpRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break; 
                case GameDefsType.ASSET_BUNDLES:
                    assetBundleRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.SET_RULES:
                    setRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.TAG_RULES:
                    tagRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.FTUE_RULES:
                    ftueRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.ISLAND_PVP_RULES:
                    islandPvpRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.SHARED_LOOT_CATALOG:
                    sharedLootService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.EVENT_SCHEDULE:
                    eventDefinitionsService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.DAILY_REWARDS:
                    dailyRewardsRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
                case GameDefsType.GAME_RULES:
                    gameRulesService.Read(textContents.Value, currentGameDefinitions[textContents.Key].version);
                    break;
            }

            partialProgressCount++;
            // Parsing fills the second half of the range. With 4 texts, the first reports 0.5 +
            // 0.5 * 1 / 4 = 0.625 and the last reports 1.0.
            partialProgressCallback(0.5f + 0.5f * partialProgressCount / downloadedTexts.Count);
        }

        // Reached only after the loop has passed every text, so an exception from any Read
        // prevents it.
        successCallback();
    }

    /// <summary>
    /// Go file S3 URL and get the text file there
    /// </summary>
    /// <param name="url">URL.</param>
    protected void LoadTextFileFromS3(string url, Action<string> completeCallback, Action<string> failureCallback)
    {
        Component JsonLoaderPrefab;
        // Each call instantiates a new S3Loader from the Resources prefab named S3Loader.
        JsonLoaderPrefab = GameObject.Instantiate((UnityEngine.Resources.Load("S3Loader", typeof(S3Loader)))) as S3Loader;
        // contextView must already be injected, because every loader is parented under it.
        JsonLoaderPrefab.transform.parent = contextView.transform;

        S3Loader loader = (S3Loader)JsonLoaderPrefab;
        loader.LoadFromS3(url, completeCallback, failureCallback);
    }

    public bool AreBattleDebugOptionsEnabled()
    {
        // These flags and the embedded bundle list come from the local config service, not from
        // the server definitions.
        return localConfService.conf.config.enableBattleDebugOptions;
    }

    public bool IsGemsPurchaseEnabled()
    {
        return localConfService.conf.config.enableGemsPurchase;
    }

    public bool IsFacebookLoginEnabled()
    {
        return localConfService.conf.config.enableFacebookLogin;
    }

    public bool IsDebugPanelEnabled()
    {
        return localConfService.conf.config.enableDebugPanel;
    }

    public List<string> GetEmbeddedAssetBundlesList()
    {
        return localConfService.conf.embeddedAssets.GetBundlesList();
    }
}
}
