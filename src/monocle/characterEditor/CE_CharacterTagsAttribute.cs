/*
 * Data-less property attribute; its presence on a field is the whole signal.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle.characterEditor
{
	public class CE_CharacterTagsAttribute : PropertyAttribute
	{ 
		public CE_CharacterTagsAttribute ()
		{
		}
	}
}
