/*
 * Runs an auto-combat batch at startup and quits when it finishes. Start reads the parameter file
 * and loads the optional equipment and card rules. Only if card definitions exist does it
 * initialize the AutoCombatManager with a random seed and start combat under a timestamped log
 * name. Update then polls the manager each frame and quits once it reports no simulation running.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle.autocombat
{
	public class LaunchAutoCombat : MonoBehaviour
	{
		/// <summary>
		/// Field names match the JSON keys read by LitJson; keys absent from the file keep these
		/// defaults.
		/// </summary>
		public class AutoCombatParameters
		{
			public bool onlyUsePlayable;
			public string specifiedLeaderId = string.Empty;
			public int partySize = 1;
			public int maxTurns = 100;
			public int partyLevel = 1;
			public int evoLevel = 1;
			public int threadsPerProcessor = 1;
			public int battlesPerParty = 100;

			public List< string > environmentTags = new List< string >();
		}

		CardDefinitionService cardDefinitionService = new CardDefinitionService();
		[ SerializeField ]
		AutoCombatManager autoCombatManager;
		EquipmentRulesService equipmentRulesService;
		CardRulesService cardRulesService;

		private string cardDefFilePath
		{
			get { return "CardDefinitions.json"; }
		}
		private string equipmentRulesFilePath
		{
			get { return "EquipmentRules.json"; }
		}
		private string cardRulesFilePath
		{
			get { return "CardRules.json"; }
		}

        private string combatParamsFile
        {
            get { return "AutoCombatParams.json"; }
        }

		StreamWriter outputFile;

		void Start()
		{
			// Keeps Update polling while the window lacks focus.
			Application.runInBackground = true;

            string rootDir = string.Empty;

            // The parameter file is read with no existence check, so a missing file throws and
            // nothing below runs.
            string jsonCombatConfigFile = System.IO.File.ReadAllText(rootDir + combatParamsFile);
            AutoCombatParameters combatConfig = LitJson.JsonMapper.ToObject< AutoCombatParameters >(jsonCombatConfigFile);

            // Range over ints excludes int.MaxValue, so the seed lies between 0 and int.MaxValue -
            // 1.
            long seed = UnityEngine.Random.Range(0, int.MaxValue);

            // Without this file, equipmentRulesService stays null and is passed to Initialize as
            // null; the card rules below behave the same way.
            if (File.Exists(rootDir + equipmentRulesFilePath))
            {
                equipmentRulesService = new EquipmentRulesService();
                string jsonEquipmentRules = System.IO.File.ReadAllText(rootDir + equipmentRulesFilePath);
                equipmentRulesService.Read(jsonEquipmentRules, "AutoCombat");
            }

            if (File.Exists(rootDir + cardRulesFilePath))
            {
                cardRulesService = new CardRulesService();
                string jsonCardRules = System.IO.File.ReadAllText(rootDir + cardRulesFilePath);
                cardRulesService.Read(jsonCardRules, "AutoCombat");
            }

			if (File.Exists(rootDir + cardDefFilePath))
			{
				string jsonCardDef = System.IO.File.ReadAllText(rootDir + cardDefFilePath);
				cardDefinitionService.Read(jsonCardDef, "AutoCombat");

                if (autoCombatManager.Initialize(seed, combatConfig.threadsPerProcessor, combatConfig.specifiedLeaderId, combatConfig.partySize, combatConfig.maxTurns, combatConfig.partyLevel, combatConfig.evoLevel, combatConfig.battlesPerParty, cardDefinitionService, cardRulesService, equipmentRulesService, combatConfig.environmentTags, combatConfig.onlyUsePlayable, false))
				{
					// For partySize 3 and partyLevel 10, the name is 3v3_Lvl10_, then the local
					// time as yyyyMMdd_HHmmss, then .txt.
					string logFileName = combatConfig.partySize + "v" + combatConfig.partySize + "_Lvl" + combatConfig.partyLevel + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";

                    autoCombatManager.SetLogFilename(logFileName);

                    autoCombatManager.BeginCombat();
				}
			}
			else
			{
			}
		}

		void Update()
		{
			if (!autoCombatManager.IsSimulationRunning())
			{
				Application.Quit();
			}
		}
	}
}
