using System;
using strange.extensions.command.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Carries the caller's action into the export command.
    /// </summary>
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
			get { return UnityEngine.Application.dataPath + "/../../GameData/EventDefinitions.json"; }
		}

		
        #endregion

        /// <summary>
        /// Execute only invokes the caller-supplied callback; a null callback throws a
        /// NullReferenceException here.
        /// </summary>
        public override void Execute()
        {
			parameters.callback();
        }
    }
}
