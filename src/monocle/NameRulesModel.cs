/*
 * Holds optional name length bounds, where a null field means that bound is not given.
 */
using System;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public class NameRulesModel
	{
		public int? minLength;

		public int? maxLength;
	}
}
