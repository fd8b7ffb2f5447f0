/*
 * Serializes the event definitions model held by the injected service to indented JSON, writes it
 * to a file in a GameData folder two levels above the Unity data path, and, once the write
 * returns, runs the callback passed in through the injected parameters object.
 */
using System;
using System.IO;
using System.Text;
using LitJson;
using strange.extensions.command.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ST_ExportJsonParams
    {
        public Action callback;
    }
    
    public class ST_ExportJsonCommand : Command
    {
        #region Properties

        
        [Inject]
        public EventDefinitionsService eventDefinitionsService { get; set; }

        [Inject]
        public ST_ExportJsonParams parameters { get; set; }

        

        private string eventDefinitionsFile {
			// This is the same path ST_SetupCommand reads event definitions from, so the next
			// setup loads what this command exports.
			get { return UnityEngine.Application.dataPath + "/../../GameData/EventDefinitions.json"; }
		}

		
        #endregion

        /// <summary>
        /// Writes the event schedule to eventDefinitionsFile, then invokes the caller-supplied callback;
        /// a null callback throws a NullReferenceException here.
        /// </summary>
        public override void Execute()
        {
			StringBuilder builder = new StringBuilder();
			JsonWriter writer = new JsonWriter(builder);
			writer.PrettyPrint = true;
			JsonMapper.ToJson(eventDefinitionsService.eventDefintionModel, writer);
			// WriteAllText creates or overwrites the file; if it throws, the callback on the next
			// line does not run.
			File.WriteAllText(eventDefinitionsFile, builder.ToString());
			parameters.callback();
        }
    }
}
