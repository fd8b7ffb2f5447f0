/*
 * Serializes the island PvP rules model held by the injected service to indented JSON, overwrites
 * the rules file under GameData with it, then runs the callback passed in through the params
 * object.
 */
using System;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.command.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class IE_ExportIslandJsonParams
	{
		/// <summary>
		/// Execute calls this unconditionally once the file write returns.
		/// </summary>
		public Action callback;
	}

	/// <summary>
	/// Writes the island rules to islandRulesDefinitionsFile, then invokes the caller's callback.
	/// </summary>
	public class IE_ExportIslandJsonCommand : Command
	{
		[Inject]
		public IslandPvPRulesService islandPvPRulesService { get; set; }

		[Inject]
		public IE_ExportIslandJsonParams parameters { get; set; }

		string islandRulesDefinitionsFile
		{
			get
			{
				// Same path IE_SetupCommand reads at startup, so an export is what the next run
				// loads.
				return Application.dataPath + "/../../GameData/IslandPvPRules.json";
			}
		}

		string islandReportFolder
		{
			get
			{
				return Application.dataPath + "/../../Tools/IslandReports/";
			}
		}

		public override void Execute()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			LitJson.JsonWriter writer = new LitJson.JsonWriter(builder);
			writer.PrettyPrint = true;
			LitJson.JsonMapper.ToJson(islandPvPRulesService.islandPvpRulesModel, writer);
			// WriteAllText replaces any existing content; if it throws, the callback below is
			// never reached.
			System.IO.File.WriteAllText(islandRulesDefinitionsFile, builder.ToString());
			parameters.callback();
		}
	}

	public class IE_ExportIslandJsonSignal<T> : Signal<T>
	{
	}
}
