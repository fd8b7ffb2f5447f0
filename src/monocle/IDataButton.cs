/*
 * Contract for an object filled with data of any type and read back by type.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public interface IDataButton
	{
		void Populate<T>(T data);
		T GetData<T>();
	}
}
