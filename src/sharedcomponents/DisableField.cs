using System;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Marks a serialized field the inspector shows read-only (it is set by code).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class DisableField : Attribute
	{
	}
}
