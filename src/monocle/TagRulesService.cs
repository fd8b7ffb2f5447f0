/*
 * Holds tag rules parsed from JSON text with LitJson, together with a version string supplied by
 * the caller; Read must run before either tag list is requested.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	[System.Serializable]
	public class TagRulesService
	{
		protected string version;

		public TagRulesService()
		{
		}

		TagRulesModel tagRulesModel { get; set; }

		public void Read(string txt, string newVersion)
		{
			tagRulesModel = JsonMapper.ToObject<TagRulesModel>(txt);
			version = newVersion;
			Debug.Log("TagRulesService Loaded" + JsonMapper.ToJson(tagRulesModel));
		}

		public string GetVersion()
		{
			return version;
		}

		public List<string> GetValidTagsList()
		{
			return tagRulesModel.validTags;
		}

		public List<string> GetAllTagsList()
		{
			List<string> result = new List<string>();
			// Builds a new list with the valid tags first and the hidden tags after them, keeping
			// any tag that appears in both.
			result.AddRange(tagRulesModel.validTags);
			result.AddRange(tagRulesModel.hiddenTags);
			return result;
		}
	}
}
