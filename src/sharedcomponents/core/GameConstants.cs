using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Keys and names shared by the core set-up code.
	/// </summary>
	public class GameConstants
	{
		// Set-up milestones
		public const string CUSTOMER_SERVICE_INIT = "CustomerService";
		public const string ANALYTICS_INIT = "Analytics";
		public const string REVENUE_RECOGNITION_INIT = "RevenueRecognition";
		public const string CARD_ASSET_BUNDLES_INIT = "CardBundles";

		/// <summary>
		/// PlayerPrefs key of the language code the player picked.
		/// </summary>
		public const string LOCALIZATION_LANG_CODE_KEY = "LOCALIZATION_LANG_CODE_KEY";

		/// <summary>
		/// Language code by (int)SystemLanguage, for the languages the game ships strings for;
		/// the strings file of a language is "strings_" + code + ".csv".
		/// </summary>
		public static readonly Dictionary<int, string> SYSTEM_LANGUAGE_CODES = new Dictionary<int, string>
		{
			{ (int)SystemLanguage.English, "en" }
		};
	}
}
