using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// A dictionary that can be a serialized field; a concrete subclass per key and value type
	/// (e.g. StringGameObjectDictionary) is created with New.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue>
	{
		public Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

		public static T New<T>() where T : SerializableDictionary<TKey, TValue>, new()
		{
			return new T();
		}
	}
}
