/*
 * Fixes the generic SerializableDictionary to string keys and GameObject values as a named
 * serializable class.
 */
using System;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.core
{
	[Serializable]
	public class StringGameObjectDictionary : SerializableDictionary<string, GameObject>
	{
	}
}
