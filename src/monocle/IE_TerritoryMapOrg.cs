/*
 * Builds and drives a hex-grid island map for an editor view. On first Populate it destroys the
 * map's children and lays out a hexagonal block of cells, each with a hex image and a matching
 * wall-button overlay. It then hands each cell the territory definition the rules service has for
 * its axial coordinate. Cells are kept both in a flat list and in a column-then-row lookup, so
 * territory data and neighbours can be found by coordinate. Clicks on a cell come back through
 * SelectTarget to the caller's callback, and the DisableTop* methods cut adjacency between a
 * cell's territory and one neighbour. Update handles wheel zoom in editor mode and timed
 * auto-scroll otherwise.
 */
using jalvabex.prirovex.sharedcomponents.core;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Input for IE_TerritoryMap.Populate; its services and topology ID are copied into the per-hex
    /// parameters built by GetAvailableSelectionParams, and hexSelectedCallback receives the hex
    /// passed to SelectTarget.
    /// </summary>
    public class IE_TerritoryMapOrgParams : IViewOrganizerParameter
    {
        public PlayerService playerService;
        public IslandPvPRulesService islandPvpRulesService;
        public CardDefinitionService cardDefinitionService;
        public CardRulesService cardRulesService;
        public EquipmentRulesService equipmentRulesService;

        public bool isIslandEditorMode;

        public string usedTopologyID;

        public Color playerColor;

        public Action<PvPIslandHexOrg> hexSelectedCallback;
    }

    public class IE_TerritoryMap : MonoBehaviour
    {
        [SerializeField]
        private GameObject hexImagePrefab;
        [SerializeField]
        private GameObject hexWallButtonsPrefab;

        [SerializeField]
        private Color selectedTargetColor;
        [SerializeField]
        private Color availableToAttackColor;

        [SerializeField]
        private ScrollRect mapScrollRect;

        /// <summary>
        /// Pixel size of one hex, measured from the prefab in CreateIsland;
        /// GetPositionFromCoordinates depends on these being set before any hex is added.
        /// </summary>
        float hexWidth;
        float hexHeight;

        /// <summary>
        /// Guards Populate so the island is built once; InvalidateIsland clears it so the next
        /// Populate rebuilds.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Seconds left before auto-scroll resumes after the user last held the left mouse button.
        /// </summary>
        private float disableAutoScrollTimer;

        public float autoScrollSpeed = 3;

        protected IE_TerritoryMapOrgParams territoryMapOrgParams;
        protected PvPIslandHexOrgParams _pvpIslandHexOrgParams;

        /// <summary>
        /// Column (axial q) to row (axial r) to hex; the outer dictionary is pre-filled for every
        /// column in the scan range so AddHex can index it directly.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, PvPIslandHexOrg>> islandHexArray = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, PvPIslandHexOrg>>();
        private System.Collections.Generic.List<PvPIslandHexOrg> islandHexList = new System.Collections.Generic.List<PvPIslandHexOrg>();

        private System.Collections.Generic.List<PvPIslandWallButtonsOrg> islandHexWallButtonsList = new System.Collections.Generic.List<PvPIslandWallButtonsOrg>();

        private Vector3 scrollTarget = Vector3.zero;

        public void Populate(IViewOrganizerParameter parameters)
        {
            // The cast throws InvalidCastException if any other parameter type is passed.
            territoryMapOrgParams = (IE_TerritoryMapOrgParams)parameters;

            if (!initialized)
            {
                CreateIsland(territoryMapOrgParams.usedTopologyID);
                initialized = true;
            }
        }

        /// <summary>
        /// Returns one shared instance, created on first use and refreshed from the map parameters
        /// on every call; AddHex overwrites its coordinates for each hex, so after a build it holds
        /// the coordinates of the last hex added.
        /// </summary>
        public PvPIslandHexOrgParams GetAvailableSelectionParams()
        {
            if (_pvpIslandHexOrgParams == null)
            {
                _pvpIslandHexOrgParams = new PvPIslandHexOrgParams();
            }

            _pvpIslandHexOrgParams.playerService = territoryMapOrgParams.playerService;
            _pvpIslandHexOrgParams.islandPvpRulesService = territoryMapOrgParams.islandPvpRulesService;
            _pvpIslandHexOrgParams.cardDefinitionService = territoryMapOrgParams.cardDefinitionService;
            _pvpIslandHexOrgParams.cardRulesService = territoryMapOrgParams.cardRulesService;
            _pvpIslandHexOrgParams.equipmentRulesService = territoryMapOrgParams.equipmentRulesService;

            // Colour and editor flag are set here regardless of the values in
            // territoryMapOrgParams.
            _pvpIslandHexOrgParams.playerColor = Color.white;
            _pvpIslandHexOrgParams.isIslandEditorMode = true;
            _pvpIslandHexOrgParams.usedTopologyID = territoryMapOrgParams.usedTopologyID;

            return _pvpIslandHexOrgParams;
        }

        /// <summary>
        /// Only clears the flag; nothing is rebuilt until Populate is called again, which then
        /// rebuilds from the usedTopologyID of the parameters passed at that point.
        /// </summary>
        public void InvalidateIsland()
        {
            initialized = false;
        }

        public System.Collections.Generic.List<PvPIslandHexOrg> GetIslandHexList()
        {
            return islandHexList;
        }

        /// <summary>
        /// Reads _pvpIslandHexOrgParams, which only exists once GetAvailableSelectionParams has run
        /// (CreateIsland calls it for each hex), so Populate must come before the first Update.
        /// </summary>
        public void Update()
        {
            if (!_pvpIslandHexOrgParams.isIslandEditorMode)
            {
                // Holding the left button pushes auto-scroll back 2 seconds; once released the
                // timer counts down and, at zero or below, the content moves toward scrollTarget
                // by autoScrollSpeed units per second.
                if (Input.GetMouseButton(0))
                {
                    disableAutoScrollTimer = 2.0f;
                }
                else if (disableAutoScrollTimer <= 0.0f)
                {
                    mapScrollRect.content.localPosition = Vector3.MoveTowards(mapScrollRect.content.localPosition, scrollTarget, Time.deltaTime * autoScrollSpeed);
                }
                else
                {
                    disableAutoScrollTimer -= Time.deltaTime;
                }
            }

            if (_pvpIslandHexOrgParams.isIslandEditorMode)
            {
                // Each frame the wheel is turned scales the map by 0.9 or 1.1, clamped to 0.1–1
                // using the x axis and reset uniformly; e.g. 0.1 × 0.9 = 0.09 snaps back to 0.1,
                // and 0.95 × 1.1 = 1.045 snaps to 1.
                if (Input.GetAxis("Mouse ScrollWheel") < 0.0f)
                {
                    gameObject.transform.localScale *= 0.9f;
                    if (gameObject.transform.localScale.x < 0.1f)
                        gameObject.transform.localScale = Vector3.one * 0.1f;
                }
                if (Input.GetAxis("Mouse ScrollWheel") > 0.0f)
                {
                    gameObject.transform.localScale *= 1.1f;
                    if (gameObject.transform.localScale.x > 1.0f)
                        gameObject.transform.localScale = Vector3.one;
                }
            }
        }

        public void CreateIsland(string topologyID)
        {
            islandHexList.Clear();
            islandHexWallButtonsList.Clear();

            // Destroy takes effect at the end of the frame, so childCount and the child indices
            // stay stable during this loop.
            for (int i = 0; i < this.transform.childCount; i++) //clear all children
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            hexWidth = hexImagePrefab.GetComponent<RectTransform>().rect.width;
            // Height of a flat-top hexagon is √3/2 of its corner-to-corner width; e.g. width 100
            // gives about 86.6.
            hexHeight = (Mathf.Sqrt(3.0f) / 2.0f) * hexWidth;

            int mapProcessingRadius = 10;

            islandHexArray.Clear();

            // One inner dictionary per column from -10 to 10, so every q the scan below can
            // produce has an entry.
            for (int column = -mapProcessingRadius; column <= mapProcessingRadius; column++)
            {
                islandHexArray.Add(column, new System.Collections.Generic.Dictionary<int, PvPIslandHexOrg>());
            }

            HexCubeCoordinate destCubeCoor = new HexCubeCoordinate(0, 0, 0);

            for (int column = -mapProcessingRadius; column <= mapProcessingRadius; column++)
            {
                for (int row = -mapProcessingRadius; row <= mapProcessingRadius; row++)
                {
                    HexAxialCoordinate currentAxialCoordinate = new HexAxialCoordinate(column, row);
                    HexCubeCoordinate currentCubeCoordinate = new HexCubeCoordinate(currentAxialCoordinate);

                    int distance = HexCubeCoordinate.GetCubeCoordinateDistance(currentCubeCoordinate, destCubeCoor);

                    // Every axial pair in the 21 × 21 square is checked, and only those less than
                    // 10 steps from the origin get a hex, giving a hexagonal island.
                    if (distance < mapProcessingRadius)
                    {
                        AddHex(column, row);
                    }
                }
            }

            System.Collections.Generic.List<IslandTerritoryDefinition> islandTerritoryDefinitions = territoryMapOrgParams.islandPvpRulesService.GetIslandTerritoryDefinitions(topologyID);

            foreach (var itd in islandTerritoryDefinitions)
            {
                int column = itd.axialCoordinate.q;
                int row = itd.axialCoordinate.r;

                // Indexing throws KeyNotFoundException if a definition's coordinate lies outside
                // the cells created above, so definitions must fit within that radius.
                PvPIslandHexOrg hexOrg = islandHexArray[column][row];

                hexOrg.UpdateIslandTerritoryDefinition(itd);
            }

            foreach (var wallOrg in islandHexWallButtonsList)
            {
                // Moving the wall-button overlays after all hex images makes them draw above every
                // hex image.
                wallOrg.transform.SetAsLastSibling();
                wallOrg.parentTerritoryMap = this;
            }
        }

        /// <summary>
        /// Shows or hides every wall-button overlay; hiding leaves the hexes and their adjacency
        /// data untouched.
        /// </summary>
        public void EnableWallButtons()
        {
            foreach (var wallButtonsOrg in islandHexWallButtonsList)
            {
                wallButtonsOrg.gameObject.SetActive(true);
            }
        }

        public void DisableWallButtons()
        {
            foreach (var wallButtonsOrg in islandHexWallButtonsList)
            {
                wallButtonsOrg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Each of these passes the rules-service lookup for one upward direction to
        /// DisableAdjacency, which does the work.
        /// </summary>
        public void DisableTopAdjacency(PvPIslandHexOrg hexOrg)
        {
            DisableAdjacency(hexOrg, territoryMapOrgParams.islandPvpRulesService.GetTerritoryUp);
        }

        public void DisableTopRAdjacency(PvPIslandHexOrg hexOrg)
        {
            DisableAdjacency(hexOrg, territoryMapOrgParams.islandPvpRulesService.GetTerritoryUpRight);
        }

        public void DisableTopLAdjacency(PvPIslandHexOrg hexOrg)
        {
            DisableAdjacency(hexOrg, territoryMapOrgParams.islandPvpRulesService.GetTerritoryUpLeft);
        }

        /// <summary>
        /// Puts a wall between the hex's territory and its neighbour on that side: neither lists the other as
        /// adjacent any more, and both hexes redraw their walls.
        /// </summary>
        private void DisableAdjacency(PvPIslandHexOrg hexOrg, Func<string, IslandTerritoryDefinition, IslandTerritoryDefinition> neighbourOf)
        {
            IslandTerritoryDefinition territory = hexOrg.currentHexDefinition;
            // A hex with no territory definition, or with no neighbour in that direction, leaves
            // nothing to change.
            IslandTerritoryDefinition neighbour = territory == null ? null : neighbourOf(territoryMapOrgParams.usedTopologyID, territory);
            if (neighbour == null)
            {
                return;
            }
            // Both sides are removed so adjacency stays symmetric whichever territory is queried
            // later.
            territory.adjacentTerritories.Remove(neighbour.territoryName);
            neighbour.adjacentTerritories.Remove(territory.territoryName);
            hexOrg.Reset();
            // The neighbour's hex is found by its own axial coordinate, so it must be one of the
            // cells built by CreateIsland.
            islandHexArray[neighbour.axialCoordinate.q][neighbour.axialCoordinate.r].Reset();
        }

        /// <summary>
        /// Passed to every hex as its selection callback; forwards the hex to the caller's
        /// hexSelectedCallback, or does nothing when none was supplied.
        /// </summary>
        public void SelectTarget(PvPIslandHexOrg newTarget)
        {
            if (territoryMapOrgParams.hexSelectedCallback != null)
            {
                territoryMapOrgParams.hexSelectedCallback(newTarget);
            }
        }

        private void AddHex(int axialColumn, int axialRow)
        {
            Color borderColor = Color.black;

            Vector2 screenPosition = GetPositionFromCoordinates(axialColumn, axialRow);

            // Image and wall-button overlay are separate siblings placed at the same anchored
            // position, so the overlay can later be reordered above all images.
            GameObject hexContainer = GameObject.Instantiate(hexImagePrefab, this.transform);
            GameObject hexButtonContainer = GameObject.Instantiate(hexWallButtonsPrefab, this.transform);

            hexContainer.name = "Hex " + axialColumn + "," + axialRow;
            hexButtonContainer.name = hexContainer.name + " Buttons";

            // Forces unit local scale under the map regardless of the prefab's own scale.
            hexContainer.transform.localScale = Vector3.one;
            hexButtonContainer.transform.localScale = Vector3.one;

            RectTransform rectTransform = hexContainer.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = screenPosition;

            RectTransform rectTransformButtons = hexButtonContainer.GetComponent<RectTransform>();
            rectTransformButtons.anchoredPosition = screenPosition;

            PvPIslandHexOrg hexOrg = hexContainer.GetComponent<PvPIslandHexOrg>();

            PvPIslandHexOrgParams availableParams = GetAvailableSelectionParams();
            availableParams.axialCoordinates = new HexAxialCoordinate(axialColumn, axialRow);
            availableParams.cubeCoordinates = new HexCubeCoordinate(availableParams.axialCoordinates);

            hexOrg.Initialize(availableParams, SelectTarget);

            islandHexList.Add(hexOrg);
            // Dictionary.Add throws on a repeated row, which cannot happen here because each
            // (column, row) pair is visited once per rebuild and the lookup is cleared first.
            islandHexArray[axialColumn].Add(axialRow, hexOrg);

            PvPIslandWallButtonsOrg wallOrg = hexButtonContainer.GetComponent<PvPIslandWallButtonsOrg>();
            wallOrg.myHexOrg = hexOrg;
            islandHexWallButtonsList.Add(wallOrg);
        }

        /// <summary>
        /// Maps axial (q, r) to a local position: x = q·¾·width, y = −(q/2 + r)·height, so rising r
        /// moves straight down. With width 100 (height ≈ 86.6), q = 2, r = −1 gives x = 150, y =
        /// −86.6 + 86.6 = 0.
        /// </summary>
        private Vector2 GetPositionFromCoordinates(int axialColumn, int axialRow)
        {
            Vector2 pos = new Vector2();
            //Uses a flat-top coordinate system
            pos.x += axialColumn * hexWidth * 3.0f / 4.0f;
            pos.y += -axialColumn * hexHeight / 2.0f;
            pos.y += -hexHeight * axialRow;

            return pos;
        }
    }
}
