/*
 * Loads the tool's data at startup and then dispatches the start signal. It reads the campaign and
 * event definition JSON files from a GameData folder two levels above the Unity data path into
 * their services, tagging each read with the same context string. A missing campaign file is
 * skipped. A missing event file keeps any existing model or creates an empty one, which gives the
 * export command a model to serialize.
 */
using strange.extensions.command.impl;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using System.IO;

namespace jalvabex.prirovex.monocle.tools
{
    public class ST_SetupCommand : Command
    {
        [Inject]
        public StartSignal startSignal { get; set; }
        
		[Inject]
        public CampaignsService campaignService { get; set; }

		[Inject]
        public EventDefinitionsService eventDefinitionsService { get; set; }

        
		
		private string campaignDefinitionsFile {
			get { return UnityEngine.Application.dataPath + "/../../GameData/CampaignDefinitions.json"; }
		}
		
		private string eventDefinitionsFile {
			
			get { return UnityEngine.Application.dataPath + "/../../GameData/EventDefinitions.json"; }
		}
		
		
		
        public override void Execute()
        {
			Debug.Log("The tool Starts now");
            Debug.Log("ScheduleToolStartCommand loading " + campaignDefinitionsFile);
            if (File.Exists(campaignDefinitionsFile))
            {
                Debug.Log("Populating from " + campaignDefinitionsFile);
                string jsonString = File.ReadAllText(campaignDefinitionsFile);
                campaignService.Read(jsonString, "scheduleTool");
            }

            if (File.Exists(eventDefinitionsFile))
            {
                Debug.Log("Populating from " + eventDefinitionsFile);
                string jsonString = File.ReadAllText(eventDefinitionsFile);
                eventDefinitionsService.Read(jsonString, "scheduleTool");
            }
            else if (eventDefinitionsService.eventDefintionModel == null)
            {
                eventDefinitionsService.eventDefintionModel = new EventDefinitionModel();
            }
            // Dispatched last so that start listeners, such as IE_MainViewMediator's handler, run
            // after both services have been populated.
            startSignal.Dispatch();

        }
    }
}
