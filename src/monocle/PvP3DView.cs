/*
 * Renders the PvP island as a 3D hex map and places clickable opponent icons over it. Show
 * rebuilds the world only when the topology ID changes or no world has been built yet. A rebuild
 * spawns one model per territory plus connectors between neighbours, computes each territory's
 * distance to the peak, and merges the regular territories' arena meshes into as few combined
 * meshes as the vertex limit allows. Every Show then aims the camera target at the player's
 * territory and, for each reachable neighbour, shows its weakest opponent and tracks the
 * lowest-difficulty icon for tutorial highlighting. Update eases the camera toward its target each
 * frame.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class PvP3DView : View
    {
        #region properties

        /// <summary>
        /// Width of one hex in world units. AddTerritory derives hexWidth and hexHeight from it.
        /// </summary>
        [SerializeField] private float hexUnitSize = 10f;
        /// <summary>
        /// Multiplies a connector's X and Y scale. Connector length is scaled separately.
        /// </summary>
        [SerializeField] private float connectorDiameter = 0.12f;
        [SerializeField] private GameObject territoryParent;
        [SerializeField] private PvP3DViewTerritory territoryModelPrefab;
        [SerializeField] private PvP3DViewTerritory peakTerritoryModelPrefab;
        [SerializeField] private GameObject territoryConnectorPrefab;
        [SerializeField] private GameObject territoryToCenterConnectorPrefab;
        [SerializeField] private GameObject territoryCenterConnectorPrefab;
        [SerializeField] private GameObject cameraLocator;
        [SerializeField] private Camera pvp3DViewCamera;
        [SerializeField] private Transform iconContentParent;
        [SerializeField] private PvP3DViewOpponentIcon opponentIconPrefab;
        [SerializeField] private LayerMask pvp3dLayerMask;

        /// <summary>
        /// Holds the last non-null parameters given to Show, so a later Show(null) reuses them.
        /// </summary>
        private PvP3DViewParams pvP3DViewParams;
        private PvpLeaderboardEntryInfo opponentPlayerInfo;

        /// <summary>
        /// When false, Show rebuilds the territories and combined meshes. It is cleared whenever
        /// the topology ID changes.
        /// </summary>
        private bool worldIsValid;
        private String usedTopologyID;
        /// <summary>
        /// Territory models keyed by territory name. AddTerritory fills it with Dictionary.Add,
        /// which throws on a duplicate name, so it is cleared before each rebuild.
        /// </summary>
        private Dictionary<string, PvP3DViewTerritory> territoryModelsDict = new Dictionary<string, PvP3DViewTerritory>();
        /// <summary>
        /// Set to the number of difficulty levels plus one in
        /// CalculateDistanceFromTopForTerritories.
        /// </summary>
        private int longestDistanceToTop;
        //Hex grid (pointy side up)
        private float hexWidth;
        /// <summary>
        /// hexHeight is derived from hexWidth for a pointy-top hex grid in AddTerritory.
        /// </summary>
        private float hexHeight;

        /// <summary>
        /// Icon of the lowest-difficulty reachable opponent, which the tutorial uses as its
        /// highlight target. opponentIconToPointAtDifficulty holds that icon's difficulty, or -1
        /// when there is none.
        /// </summary>
        private PvP3DViewOpponentIcon opponentIconToPointAt = null;
        private int opponentIconToPointAtDifficulty;

        #endregion

        #region Inject (Service) Properties

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public IslandPvPRulesService islandPvpRulesService { get; set; }
        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }
        [Inject]
        public SetRulesService setRulesService { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public PvPRulesService pvpRulesService { get; set; }
        [Inject]
        public CardRulesService cardRulesService { get; set; }
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.TimeService timeService { get; set; }
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }
        [Inject]
        public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
        [Inject]
        public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        [Inject]
        public ShowPvPViewPopupsSignal<PvPViewPopupsParams> showPvPViewPopupsSignal { get; set; }

        #endregion

        #region [Header("Combined Mesh Parent")] properties

        [Header("Combined Mesh Parent")]
        [SerializeField] private MeshFilter combinedNodeArenaMeshFilter;
        /// <summary>
        /// One clone of the template mesh filter per combined mesh. The template itself is not
        /// assigned a mesh here.
        /// </summary>
        private List<MeshFilter> overflowNodeArenaMeshFilters = new List<MeshFilter>();
        /// <summary>
        /// Arena renderers of non-peak territories, collected during a rebuild so that their meshes
        /// can be merged.
        /// </summary>
        private List<MeshRenderer> combinedMeshRenderers = new List<MeshRenderer>();
        /// <summary>
        /// Batches of combine instances. Each batch stays under the vertex limit and becomes one
        /// combined mesh.
        /// </summary>
        private List<List<CombineInstance>> listsOfCombineMeshInstances = new List<List<CombineInstance>>();
        /// <summary>
        /// Meshes created by the merge. They are destroyed explicitly at the start of the next
        /// rebuild.
        /// </summary>
        private List<Mesh> combinedNodeArenaMeshes = new List<Mesh>();

        #endregion

        #region [Header("Camera Settings")] properties

        [Header("Camera Settings")]
        [SerializeField] private float cameraMoveSpeed = 1f;
        [SerializeField] private float cameraRotateSpeed = 1f;
        /// <summary>
        /// Set in Show and approached gradually in Update.
        /// </summary>
        private Vector3 cameraTargetPos = Vector3.zero;
        private Vector3 cameraTargetLook = Vector3.zero;

        #endregion

        #region MonoBehaviour methods

        protected override void Awake()
        {
            base.Awake();
        }

        #endregion

        #region Public methods

        public virtual void Init()
        {
        }

        /// <summary>
        /// Answers a tutorial request for the next valid combat node with the RectTransform of the
        /// tracked opponent icon. The callback runs only for that element, and only when such an
        /// icon exists.
        /// </summary>
        public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
        {
            RectTransform highlightTransform = null;
            switch (highlight.highlightElement)
            {
                case FtueSequenceStepHighlight.HighlightElements.PvpView_NextValidCombatNode:
                    {
                        if (opponentIconToPointAt != null)
                        {
                            highlightTransform = opponentIconToPointAt.GetComponent<RectTransform>();
                        }
                        break;
                    }
            }
            if (highlightTransform != null)
            {
                highlight.element = highlightTransform;
                callback(highlight);
            }
        }

        /// <summary>
        /// Throws if the template mesh filter is unassigned. Null parameters fall back to the
        /// previous ones, and if none were ever given the method returns before activating the
        /// view.
        /// </summary>
        public void Show(PvP3DViewParams viewParamsIn)
        {
            if (combinedNodeArenaMeshFilter == null)
            {
                throw new UnityException("PVP3DView is setup wrong. Check null mesh filter.");
            }

            if (viewParamsIn != null)
            {
                pvP3DViewParams = viewParamsIn;
            }

            if (pvP3DViewParams == null)
            {
                return;
            }

            gameObject.SetActive(true);

            // A first or changed topology ID invalidates the world so that it is rebuilt below.
            if (string.IsNullOrEmpty(usedTopologyID) || !usedTopologyID.Equals(pvP3DViewParams.usedTopologyID))
            {
                usedTopologyID = pvP3DViewParams.usedTopologyID;
                worldIsValid = false;
            }
            Debug.Log("PvP3DView usedTopologyID:" + usedTopologyID);

            bool didSetupWorldForTopology = false;
            //Setup world based on topology def (for combined mesh, and for left/right adjacent indication orbs)
            if (!worldIsValid)
            {
                //Cleanup wold for prior validity
                for (int i = 0; i < territoryParent.transform.childCount; i++)
                {
                    // Destroys all previous territory models and connectors. The dictionary and
                    // the renderer list are cleared next so AddTerritory can register the same
                    // names again.
                    Destroy(territoryParent.transform.GetChild(i).gameObject);
                }
                territoryModelsDict.Clear();
                combinedMeshRenderers.Clear();

                //Get topology definition
                var islandsForTopology = islandPvpRulesService.GetIslandTerritoryDefinitions(usedTopologyID);

                //Setup world for topology

                for (int i = 0; i < islandsForTopology.Count; i++)
                {
                    IslandTerritoryDefinition currITD = islandsForTopology[i];

                    MeshRenderer newMeshRenderer;
                    // Peak territories return a null renderer and are kept out of the merge.
                    AddTerritory(currITD, out newMeshRenderer);
                    if (newMeshRenderer != null)
                    {
                        combinedMeshRenderers.Add(newMeshRenderer);
                    }
                }

                // Requires every territory to be in territoryModelsDict, so it must run after all
                // AddTerritory calls.
                CalculateDistanceFromTopForTerritories();

                //Build up combined mesh

                //Destroy exisiting meshes
                listsOfCombineMeshInstances.Clear();
                foreach (Mesh instantMesh in combinedNodeArenaMeshes)
                {
                    Destroy(instantMesh);
                }
                combinedNodeArenaMeshes.Clear();
                overflowNodeArenaMeshFilters.Clear();

                // Build a big list of combine meshes that will overflow into more than one mesh filter if too big.
                // Unity allows for mesh combining that is 64,000 vertices or less to support 16-bit triangle indices
                // https://answers.unity.com/questions/1019514/combine-meshes-and-overcoming-the-65535-vertex-lim.html
                List<CombineInstance> combineMeshInstances = new List<CombineInstance>();
                // Running vertex total of the current batch. Example with meshes of 30,000, 30,000
                // and 10,000 vertices: the first two total 60,000 and fit. The third brings the
                // total to 70,000, so the first two become one batch and a new batch starts at
                // 10,000.
                int currVertsCount = 0;
                for (int i = 0; i < combinedMeshRenderers.Count; i++)
                {
                    CombineInstance nodeCI = new CombineInstance();
                    MeshFilter meshFilter = combinedMeshRenderers[i].GetComponent<MeshFilter>();
                    nodeCI.mesh = meshFilter.mesh;
                    // The world matrix bakes each territory's placement into the combined
                    // vertices.
                    nodeCI.transform = meshFilter.transform.localToWorldMatrix;
                    currVertsCount += nodeCI.mesh.vertexCount;
                    // The comparison is strict, so a mesh that brings the total to exactly 64,000
                    // starts a new batch.
                    if (currVertsCount < 64000)
                    {
                        combineMeshInstances.Add(nodeCI);
                    }
                    else
                    {
                        // Copies the batch before Clear empties the working list for reuse.
                        listsOfCombineMeshInstances.Add(new List<CombineInstance>(combineMeshInstances.ToArray()));
                        currVertsCount = nodeCI.mesh.vertexCount; //Have to start here otherwise we will miss vert count
                        combineMeshInstances.Clear();
                        combineMeshInstances.Add(nodeCI);
                    }
                }
                // Grab remaining list.
                listsOfCombineMeshInstances.Add(new List<CombineInstance>(combineMeshInstances.ToArray()));

                Debug.LogFormat("[{0}] <color=yellow>Finished combining meshes.</color>", this.GetType().Name);

                //Combine into fewer meshes for performance and small size increase
                for (int i = 0; i < listsOfCombineMeshInstances.Count; i++)
                {
                    // Each batch becomes one new mesh on a fresh clone of the template filter
                    // under the same parent, named "Combined Mesh (1)", "Combined Mesh (2)" and so
                    // on.
                    combinedNodeArenaMeshes.Add(new Mesh());
                    overflowNodeArenaMeshFilters.Add(Instantiate(combinedNodeArenaMeshFilter, combinedNodeArenaMeshFilter.transform.parent));
                    combinedNodeArenaMeshes[i].name = string.Format("Combined Mesh ({0})", i + 1);
                    // CombineMeshes merges all instances into one submesh by default, so every
                    // territory in a batch renders with the clone's material.
                    combinedNodeArenaMeshes[i].CombineMeshes(listsOfCombineMeshInstances[i].ToArray());
                    overflowNodeArenaMeshFilters[i].mesh = combinedNodeArenaMeshes[i];
                }

                // Destroy gameObjects but we don't want to destroy the mesh.
                foreach (MeshRenderer nodeRenderer in combinedMeshRenderers)
                {
                    nodeRenderer.GetComponent<MeshFilter>().mesh = null;
                    Destroy(nodeRenderer.gameObject);
                }

                // Marks the world as built. Later Show calls with the same topology skip the whole
                // rebuild and only refresh the camera and the opponents.
                worldIsValid = true;
                didSetupWorldForTopology = true;
            }

            //Get player definition
            IslandTopologyDefinition usedITD = islandPvpRulesService.GetIslandTopologyDefinition(usedTopologyID);
            string playerTerrDefName = playerService.GetPlayerIslandPvPTerritoryName();
            IslandTerritoryDefinition playerITD = islandPvpRulesService.GetTerritory(usedITD.topologyID, playerTerrDefName);
            // The indexer throws if the player's territory name is not part of the built topology.
            PvP3DViewTerritory playerTerritory = territoryModelsDict[playerTerrDefName];
            // Removes the orb and difficulty styling that AddTerritory gave every territory from
            // the player's own territory.
            playerTerritory.EnableOrb(false);
            playerTerritory.SetDifficultyEffect(0f, false);

            //Set camera pos, and look to look at player territory
            Vector3 cameraLookPosition = GetLookPosition(playerITD);
            // The camera looks from the player's territory toward the averaged point that
            // GetLookPosition returns.
            Vector3 lookDirection = cameraLookPosition - playerTerritory.transform.position;
            cameraTargetPos = playerTerritory.transform.position;
            cameraTargetLook = lookDirection;
            // The camera snaps into place only right after a rebuild. Otherwise Update eases it
            // from its current pose.
            if (didSetupWorldForTopology)
            {
                cameraLocator.transform.position = cameraTargetPos;
                cameraLocator.transform.forward = cameraTargetLook;
            }

            //Get player's last used character info
            CardDefinitionInfo playerCDI = null;
            List<CardStateInfo> cardStates = playerService.GetPrevCharactersUsedForPvP();
            // The player icon shows the first card of the last PvP lineup, or null when there is
            // no lineup.
            if (cardStates.Count > 0)
            {
                playerCDI = cardStates[0].cardDefinitionInfo;
            }

            // Reset so the tracking below starts fresh on each Show.
            opponentIconToPointAt = null;
            opponentIconToPointAtDifficulty = -1;

            //Clear popup for opponent icons
            for (int i = 0; i < iconContentParent.transform.childCount; i++)
            {
                Destroy(iconContentParent.transform.GetChild(i).gameObject);
            }

            //Setup player icon
            PvP3DViewOpponentIcon playerIcon = Instantiate(opponentIconPrefab, iconContentParent);

            //Setup player territory model
            playerTerritory.name = string.Empty;
            // Difficulty 1 marks the peak, as in AddTerritory, where it raises the model and uses
            // the peak prefab.
            bool isPlayerPeak = (playerITD.difficulty == 1);
            // Scales the icon to 125% of the prefab's scale.
            playerIcon.transform.localScale *= 1.25f; //Make it bigger than stuff above it
            playerIcon.SetData(assetsMgtService,
                playerCDI,
                pvp3DViewCamera,
                GetComponentInChildren<Canvas>(),
                playerTerritory.gameObject,
                null,
                isPlayerPeak,
                playerService.GetPlayerName(),
                playerService.GetPlayerLevel());
            // Passing a null callback gives the player's own territory no selection action.
            playerTerritory.SetData(null);

            //Setup adjacent territory models
            List<PvP3DViewTerritory> adjacentOrbTargets = new List<PvP3DViewTerritory>();
            IslandTerritoryDefinition playerTerrDef = islandPvpRulesService.GetTerritory(usedITD.topologyID, playerTerrDefName);
            foreach (string adjTerritory in playerTerrDef.adjacentTerritories)
            {
                // Only neighbours that have an entry in playersPerTerritory are considered. The
                // others get no icon, no callback and no pulse link.
                if (pvP3DViewParams.playersPerTerritory.ContainsKey(adjTerritory))
                {
                    List<PvpLeaderboardEntryInfo> playersAtLocation = pvP3DViewParams.playersPerTerritory[adjTerritory];
                    IslandTerritoryDefinition adjacentTerritory = islandPvpRulesService.GetTerritory(usedITD.topologyID, adjTerritory);

                    //Only continue to show adjacent models if they are at an equal or lower difficulty than the current territory
                    if (adjacentTerritory.difficulty <= playerTerrDef.difficulty)
                    {
                        //Need to determine lowest cardLevelAverageVs between the defs at the territory
                        PvpLeaderboardEntryInfo lowestCLA = null;
                        // For each player, the equipment-adjusted ratings of all their cards are
                        // summed, and the player with the smallest sum is chosen. On a tie the
                        // first player is kept. Example: sums of 120 and 95 pick the second
                        // player.
                        int lowestCLARating = 0;
                        for (int c = 0; c < playersAtLocation.Count; c++)
                        {
                            PvpLeaderboardEntryInfo currPvP3DPlayer = playersAtLocation[c];
                            int currPlayerCLA = 0;
                            for (int i = 0; i < currPvP3DPlayer.cards.Count; i++)
                            {
                                //Get card
                                CardInfo charCardInfo = currPvP3DPlayer.cards[i];
                                CardStateInfo charCardStateInfo = new CardStateInfo();

                                CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(charCardInfo.cardID);

                                // Get Any character equipment stat modifiers, these modifiers will be applied to the display name.
                                var charEquipmentStatsModifiers = equipmentRulesService.GetStatModifersFromEquipment(charCardInfo, cardDef.equipmentProgressionDefID);

                                // Populate Data.
                                charCardStateInfo.PopulateFromCardInfo(charCardInfo,
                                    cardDef,
                                    cardRulesService.GetLevelForXP(charCardInfo.xp),
                                    charEquipmentStatsModifiers,
                                    string.Empty);

                                // The rating is read after PopulateFromCardInfo has applied the
                                // card's level and equipment modifiers.
                                currPlayerCLA += charCardStateInfo.GetRatingWithEquipment();
                            }

                            if (lowestCLA == null || currPlayerCLA < lowestCLARating)
                            {
                                lowestCLA = currPvP3DPlayer;
                                lowestCLARating = currPlayerCLA;
                            }
                        }

                        //Setup opponent icon for territory
                        CardInfo oppCharInfo = lowestCLA.cards[0]; //Zero is always the character
                        CardDefinitionInfo oppCDI = cardDefinitionService.GetCardDefinition(oppCharInfo.cardID);
                        PvP3DViewOpponentIcon oppIcon3D = Instantiate(opponentIconPrefab, iconContentParent);

                        //Setup adjacent territory model
                        PvP3DViewTerritory adjacentTerritoryModel = territoryModelsDict[adjTerritory];
                        adjacentTerritoryModel.EnableOrb(false);
                        // Every reachable neighbour gets the fixed value 16, the same value peaks
                        // get in AddTerritory.
                        adjacentTerritoryModel.SetDifficultyEffect(128f / 8, true);
                        // Both the territory model and its icon open the details for this
                        // neighbour. adjacentTerritory is declared inside the loop, so each
                        // closure keeps its own territory.
                        adjacentTerritoryModel.SetData(() =>
                        {
                            OnTerritorySelected(adjacentTerritory);
                        });
                        adjacentOrbTargets.Add(adjacentTerritoryModel);

                        // isPlayerPeak is reused here as the opponent icon's peak flag.
                        isPlayerPeak = (adjacentTerritory.difficulty == 1);

                        oppIcon3D.SetData(assetsMgtService,
                            oppCDI,
                            pvp3DViewCamera,
                            GetComponentInChildren<Canvas>(),
                            adjacentTerritoryModel.gameObject,
                            () =>
                            {
                                OnTerritorySelected(adjacentTerritory);
                            },
                            isPlayerPeak,
                            lowestCLA.playerInfo.name,
                            lowestCLA.playerInfo.level);

                        // Track the best difficulty.
                        if (opponentIconToPointAt == null || opponentIconToPointAtDifficulty > adjacentTerritory.difficulty)
                        {
                            // The first icon at the lowest difficulty wins, and later ties do not
                            // replace it. The -1 start value never blocks the first candidate
                            // because the null check comes first.
                            opponentIconToPointAt = oppIcon3D;
                            opponentIconToPointAtDifficulty = adjacentTerritory.difficulty;
                        }
                    }
                }
            }

            //Disable all territory pulsing
            foreach (KeyValuePair<string, PvP3DViewTerritory> territoryModelKVP in territoryModelsDict)
            {
                // Turns pulsing off everywhere, so only the player's links to the neighbours
                // collected above pulse.
                territoryModelKVP.Value.DisablePulse();
            }
            //Turn on connected combat node pulsing
            playerTerritory.ActivatePulse(adjacentOrbTargets);
        }

        /// <summary>
        /// Peaks (difficulty 1) get 0, and every other territory keeps its starting distanceFromTop
        /// until a neighbour offers a smaller value. Each pass offers every territory's distance
        /// plus one to its neighbours, and the method runs as many passes as there are difficulty
        /// levels. Example, with starting values above 2: peak P, B next to P, and C next to B.
        /// Visiting P sets B to 1. C becomes 2 in the same pass if B is visited after P, otherwise
        /// in the next pass.
        /// </summary>
        private void CalculateDistanceFromTopForTerritories()
        {
            //Reset distance to top
            IslandTopologyDefinition currDef = islandPvpRulesService.GetIslandTopologyDefinition(usedTopologyID);
            foreach (IslandTerritoryDefinition itd in currDef.territoryDefinitions)
            {
                if (itd.difficulty == 1)
                {
                    PvP3DViewTerritory pvpTerritory = territoryModelsDict[itd.territoryName];
                    pvpTerritory.distanceFromTop = 0;
                }
            }

            //Starting at top work backwards and assign distance to top
            for (int i = 0; i < currDef.territoryDifficulties.Count; i++)
            {
                foreach (IslandTerritoryDefinition itd in currDef.territoryDefinitions)
                {
                    PvP3DViewTerritory pvpTerritory = territoryModelsDict[itd.territoryName];

                    int distToTop = pvpTerritory.distanceFromTop + 1;

                    //Check in each adjacent for things with larger distances
                    List<string> adjTerritories = itd.adjacentTerritories;
                    foreach (string adjTeritory in adjTerritories)
                    {
                        PvP3DViewTerritory adjTerritoryModel = territoryModelsDict[adjTeritory];
                        if (distToTop < adjTerritoryModel.distanceFromTop)
                        {
                            adjTerritoryModel.distanceFromTop = distToTop;
                        }
                    }
                }
            }

            //Set largest differnce along the longest distance to top for color progression at higher level topologies
            int longestDisInDifArray = currDef.territoryDifficulties.Count + 1;
            // longestDistanceToTop becomes the number of difficulty levels plus one, so 4 levels
            // give 5.
            if (longestDistanceToTop != longestDisInDifArray)
            {
                longestDistanceToTop = longestDisInDifArray;
            }
        }

        /// <summary>
        /// Averages the positions of the neighbours whose difficulty is equal to or lower than the
        /// player's. The sum starts at zero but the divisor starts at 1, so the world origin counts
        /// as one extra point. Example: neighbours at (10,0,0) and (0,0,10) give (10,0,10)/3, about
        /// (3.33,0,3.33).
        /// </summary>
        public Vector3 GetLookPosition(IslandTerritoryDefinition playerITD)
        {
            Vector3 lookPos = Vector3.zero;
            int numTargets = 1;
            foreach (string adjTerritory in playerITD.adjacentTerritories)
            {
                IslandTerritoryDefinition adjacentTerritory = islandPvpRulesService.GetTerritory(usedTopologyID, adjTerritory);

                //Only continue to show adjacent models if they are at an equal or lower difficulty than the current territory
                if (adjacentTerritory.difficulty <= playerITD.difficulty)
                {
                    PvP3DViewTerritory adjacentModel = territoryModelsDict[adjacentTerritory.territoryName];
                    lookPos += adjacentModel.transform.position;
                    numTargets++;
                }
            }

            return lookPos / numTargets;
        }

        /// <summary>
        /// Marks the tutorial's combat-node highlight as triggered when the territory panel closes.
        /// </summary>
        public void TerritoryPanelHidden()
        {
            ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.PvpView_NextValidCombatNode);
        }

        /// <summary>
        /// During the tutorial step that highlights the next combat node, taps on territories whose
        /// difficulty differs from the tracked icon's are ignored.
        /// </summary>
        public void OnTerritorySelected(IslandTerritoryDefinition itd)
        {
            // Check if a tutorial step should disable this button
            if (ftueManagerService.GetHighlightedElement() == FtueSequenceStepHighlight.HighlightElements.PvpView_NextValidCombatNode
                && opponentIconToPointAtDifficulty != itd.difficulty)
            {
                return;
            }

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            PvPViewPopupsParams popupParams = new PvPViewPopupsParams();
            popupParams.showTerritoryDetails = true;
            popupParams.islandTerritoryDefinition = itd;

            // A territory without an entry opens with an empty opponent list.
            popupParams.opponentsAtLocation = pvP3DViewParams.playersPerTerritory.ContainsKey(itd.territoryName) ? pvP3DViewParams.playersPerTerritory[itd.territoryName] : new List<PvpLeaderboardEntryInfo>();

            showPvPViewPopupsSignal.Dispatch(popupParams);

            ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.PvpView_NextValidCombatNode);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Pans the camera locator against the scroll direction: y moves it along its forward axis
        /// and x along its right axis, at 0.2 units per delta unit. Update keeps moving it back
        /// toward cameraTargetPos.
        /// </summary>
        public void ScrollCamera(Vector2 scrollDelta)
        {
            float camScrollSpeed = 0.2f;

            Vector3 currPos = cameraLocator.transform.position;
            currPos -= cameraLocator.transform.forward * scrollDelta.y * camScrollSpeed;
            currPos -= cameraLocator.transform.right * scrollDelta.x * camScrollSpeed;

            cameraLocator.transform.position = currPos;
        }

        #endregion

        #region Meat and Potatoes

        /// <summary>
        /// Places one territory model at its axial hex position, registers it by name, and adds a
        /// connector to each neighbour not yet registered. As a result each pair of neighbours gets
        /// one connector, made by whichever of the two is added first. Peaks are raised to 1.75 and
        /// built from the peak prefab.
        /// </summary>
        public void AddTerritory(IslandTerritoryDefinition itd, out MeshRenderer targetMeshRenderer)
        {
            // Model
            hexWidth = hexUnitSize;
            // Height of a pointy-top hex is sqrt(3)/2 of its width, so a width of 10 gives about
            // 8.66.
            hexHeight = Mathf.Sqrt(3) / 2 * hexWidth;

            Vector3 currPos = GetPositionFromCoordinates(itd.axialCoordinate.q, itd.axialCoordinate.r);
            if (itd.difficulty == 1) currPos.y = 1.75f;

            PvP3DViewTerritory territoryModel = null;
            if (itd.difficulty == 1)
            {
                territoryModel = Instantiate(peakTerritoryModelPrefab, territoryParent.transform);
                territoryModel.Initialize(assetsMgtService);
                territoryModel.SetElementRule(GetElementRuleType(setRulesService.GetPvPSetName(itd.territoryName)));
                territoryModel.EnableOrb(true);
                territoryModel.SetDifficultyEffect(16f, true); //All at difficulty 16
                targetMeshRenderer = null; //Don't contribute to combined mesh
            }
            else
            {
                territoryModel = Instantiate(territoryModelPrefab, territoryParent.transform);
                territoryModel.Initialize(assetsMgtService);
                territoryModel.SetElementRule(GetElementRuleType(setRulesService.GetPvPSetName(itd.territoryName)));
                territoryModel.EnableOrb(true);
                territoryModel.SetDifficultyEffect(0f, false);
                targetMeshRenderer = territoryModel.node.arenaRenderer; //Contribute to combined mesh
            }
            territoryModel.transform.localPosition = Vector3.zero;
            territoryModel.transform.localPosition = currPos;
            territoryModel.transform.localScale = Vector3.one;
            territoryModel.name = itd.territoryName;
            territoryModelsDict.Add(itd.territoryName, territoryModel);

            // Attach Adjacency Centers
            foreach (string adjTerr in itd.adjacentTerritories)
            {
                IslandTerritoryDefinition itdAdj = islandPvpRulesService.GetTerritory(usedTopologyID, adjTerr);
                // A neighbour that is already registered made this connector when it was added.
                if (!territoryModelsDict.ContainsKey(adjTerr))
                {
                    Vector3 adjPos = GetPositionFromCoordinates(itdAdj.axialCoordinate.q, itdAdj.axialCoordinate.r);
                    if (itdAdj.difficulty == 1) adjPos.y = 1.75f;
                    // Middle
                    Vector3 middle = (adjPos + currPos) / 2;
                    // Rotation
                    Vector3 subV = adjPos - currPos;
                    GameObject connectorModel;
                    // Prefab choice: two peaks use the center connector and a peak to a non-peak
                    // uses the to-center connector. Every other pair, including a non-peak to a
                    // peak, uses the plain connector.
                    if (itdAdj.difficulty == 1 && itd.difficulty == 1)
                    {
                        connectorModel = Instantiate(territoryCenterConnectorPrefab, territoryParent.transform);
                    }
                    else if (itd.difficulty == 1 && itdAdj.difficulty != 1)
                    {
                        connectorModel = Instantiate(territoryToCenterConnectorPrefab, territoryParent.transform);
                    }
                    else
                    {
                        connectorModel = Instantiate(territoryConnectorPrefab, territoryParent.transform);
                    }
                    connectorModel.transform.localPosition = middle;
                    // The connector sits at the midpoint between the two territories, with its
                    // local Z axis pointing at the neighbour.
                    connectorModel.transform.forward = subV.normalized;
                    // Scaling
                    float dist = Vector3.Distance(adjPos, currPos);
                    Vector3 vec = connectorModel.transform.localScale;
                    vec.x *= connectorDiameter;
                    vec.y *= connectorDiameter;
                    // The connector's length covers 80% of the distance between centers. Example:
                    // centers 10 apart with a prefab Z scale of 1 give a Z scale of 8.
                    vec.z *= dist * 0.8f;
                    connectorModel.transform.localScale = vec;
                }
            }
        }

        /// <summary>
        /// Converts axial (q, r) to world XZ: x = 0.75 × width × q and z = −height × (q/2 + r).
        /// With width 10 and height about 8.66, q=1, r=0 gives (7.5, 0, −4.33), and q=0, r=1 gives
        /// (0, 0, −8.66).
        /// </summary>
        private Vector3 GetPositionFromCoordinates(int axialColumn, int axialRow)
        {
            Vector3 retVal = new Vector3();
            retVal.x += axialColumn * hexWidth * 0.75f;
            retVal.z += (-axialColumn) * hexHeight / 2f;
            retVal.z += -hexHeight * axialRow;
            return retVal;
        }

        /// <summary>
        /// Maps the first tag of the set definition to an element. A missing definition, an empty
        /// tag list or an unknown tag gives None. The string switch is case-sensitive, so "Dark"
        /// also gives None.
        /// </summary>
        protected ElementRuleType GetElementRuleType(String key)
        {
            String setName = null;

            //Get the tags for this set.
            SetDefinition setDef = setRulesService.GetSetDefinition(key);

            if (setDef != null && setDef.tags != null && setDef.tags.Count > 0)
            {
                //we only care about the FIRST tag. Others may be sub-element
                //designators (eg: Red, Orange)
                setName = setDef.tags[0];
            }

            switch (setName)
            {
                case "dark":
                    return ElementRuleType.Dark;
                case "magic":
                    return ElementRuleType.Magic;
                case "nature":
                    return ElementRuleType.Nature;
                case "war":
                    return ElementRuleType.War;
                default:
                    return ElementRuleType.None;
            }
        }

        #endregion

        #region Updates

        /// <summary>
        /// MoveTowards advances at most cameraMoveSpeed units per second and lands exactly on the
        /// target. Slerp covers a fraction of the remaining turn each frame, so the rotation slows
        /// as it nears the target.
        /// </summary>
        private void Update()
        {
            cameraLocator.transform.position = Vector3.MoveTowards(cameraLocator.transform.position, cameraTargetPos, Time.deltaTime * cameraMoveSpeed);
            cameraLocator.transform.forward = Vector3.Slerp(cameraLocator.transform.forward, cameraTargetLook, Time.deltaTime * cameraRotateSpeed);
        }

        #endregion

        #region Signal listener methods

        /// <summary>
        /// Always returns true after hiding the view.
        /// </summary>
        public bool OnNavBackButtonTriggered()
        {
            Hide();
            return true;
        }

        #endregion

        #region Player Updates

        public void OnPlayerModelUpdated()
        {
        }

        #endregion
    }
}
