/*
 * Data-less property attribute; fields are recognised by its type alone.
 */
using UnityEngine;


namespace jalvabex.prirovex.monocle.characterEditor
{
	public class ShowOnlyAttribute : PropertyAttribute
	{
		
	}
}
