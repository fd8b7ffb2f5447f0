/*
 * Loads each optional GameData JSON file into its matching rules service, then dispatches the
 * start signal. Each file is checked with File.Exists; a missing file is skipped and leaves its
 * service unfilled. Every Read gets the same "islandEditor" second argument. Because the dispatch
 * comes last, StartSignal listeners such as CT_WalkCampaignViewMediator run only after all loading
 * has returned.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
    public class IE_SetupCommand : Command
    {
        /// <summary>
        /// Dispatched once at the very end of Execute.
        /// </summary>
        [Inject]
        public StartSignal startSignal { get; set; }

        [Inject]
        public CampaignsService campaignService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public PlayerRulesService playerRulesService { get; set; }

        [Inject]
        public SetRulesService setRulesService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public TagRulesService tagRulesService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public IslandPvPRulesService islandPvPRulesService { get; set; }

        [Inject]
        public PvPRulesService pvpRulesService { get; set; }

        /// <summary>
        /// Each path goes two levels above Application.dataPath; if dataPath is /proj/Unity/Assets,
        /// this resolves to /proj/GameData/CampaignDefinitions.json.
        /// </summary>
        string campaignDefinitionsFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/CampaignDefinitions.json";
            }
        }

        string cardDefinitionsFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/CardDefinitions.json";
            }
        }

        string equipmentRulesFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/EquipmentRules.json";
            }
        }

        string cardRulesFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/CardRules.json";
            }
        }

        string playerRulesFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/PlayerRules.json";
            }
        }

        string tagRulesFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/TagRules.json";
            }
        }

        string setRulesFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/SetRules.json";
            }
        }

        string islandRulesFile
        {
            get
            {
                // Same file IE_ExportIslandJsonCommand overwrites, so edits saved there are read
                // back here.
                return Application.dataPath + "/../../GameData/IslandPvPRules.json";
            }
        }

        string pvpRulesFile
        {
            get
            {
                return Application.dataPath + "/../../GameData/PvPRules.json";
            }
        }

        public override void Execute()
        {
            Debug.Log("The tool Starts now");

            // Logged before the existence check, so the path appears even when the file is absent.
            Debug.Log("CampaignToolStartCommand loading " + campaignDefinitionsFile);
            // If ReadAllText or a service's Read throws, the files after it are not loaded and
            // startSignal is never dispatched.
            if (System.IO.File.Exists(campaignDefinitionsFile))
            {
                Debug.Log("Populating from " + campaignDefinitionsFile);
                string file = System.IO.File.ReadAllText(campaignDefinitionsFile);
                // The read order is fixed: campaigns, card definitions, tags, sets, equipment,
                // player, card rules, island PvP, then PvP.
                campaignService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(cardDefinitionsFile))
            {
                Debug.Log("Populating from " + cardDefinitionsFile);
                string file = System.IO.File.ReadAllText(cardDefinitionsFile);
                cardDefinitionService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(tagRulesFile))
            {
                Debug.Log("Populating from " + tagRulesFile);
                string file = System.IO.File.ReadAllText(tagRulesFile);
                tagRulesService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(setRulesFile))
            {
                Debug.Log("Populating from " + setRulesFile);
                string file = System.IO.File.ReadAllText(setRulesFile);
                setRulesService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(equipmentRulesFile))
            {
                Debug.Log("Populating from " + equipmentRulesFile);
                string file = System.IO.File.ReadAllText(equipmentRulesFile);
                equipmentRulesService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(playerRulesFile))
            {
                Debug.Log("Populating from " + playerRulesFile);
                string file = System.IO.File.ReadAllText(playerRulesFile);
                playerRulesService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(cardRulesFile))
            {
                Debug.Log("Populating from " + cardRulesFile);
                string file = System.IO.File.ReadAllText(cardRulesFile);
                cardRulesService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(islandRulesFile))
            {
                Debug.Log("Populating from " + islandRulesFile);
                string file = System.IO.File.ReadAllText(islandRulesFile);
                // Fills islandPvpRulesModel, the same model the export command later serializes.
                islandPvPRulesService.Read(file, "islandEditor");
            }

            if (System.IO.File.Exists(pvpRulesFile))
            {
                Debug.Log("Populating from " + pvpRulesFile);
                string file = System.IO.File.ReadAllText(pvpRulesFile);
                pvpRulesService.Read(file, "islandEditor");
            }

            // Reached only after every present file has been read, whether or not any file
            // existed.
            startSignal.Dispatch();
        }
    }
}
