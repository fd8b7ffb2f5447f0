using System;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Marks a serialized list the inspector draws as a reorderable list.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class Reorderable : Attribute
	{
	}
}
