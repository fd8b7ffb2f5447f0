/*
 * Maps the three legend type strings to their asset bundle folders.
 */
namespace jalvabex.prirovex.monocle.characterEditor
{
	public static class CE_LegendTypeUtility
	{
		public const string LEGENDTYPE_CHAMPION = "champion";
		public const string LEGENDTYPE_CREATURE = "creature";
		public const string LEGENDTYPE_NOLEGEND = "none";

		public static string[] LegendTypes
		{
			get
			{
				// A new array is built on every read, so changing one caller's copy leaves other
				// callers unaffected.
				return new string[]{LEGENDTYPE_CHAMPION, LEGENDTYPE_CREATURE, LEGENDTYPE_NOLEGEND};
			}
		}

		public static string GetBundlePath(string legendType)
		{
			// The match is exact and case-sensitive. "Champion" falls through to the default.
			switch (legendType)
			{
			case LEGENDTYPE_CHAMPION:
				return "Assets/Monocle/Bundelized/champions";
			case LEGENDTYPE_CREATURE:
				return "Assets/Monocle/Bundelized/creatures";
			case LEGENDTYPE_NOLEGEND:
				return "Assets/Monocle/Bundelized/nolegendtype";
			// An unknown or null type returns an empty path rather than throwing, so callers must
			// check for it.
			default:
				return string.Empty;
			}
		}
	}
}
