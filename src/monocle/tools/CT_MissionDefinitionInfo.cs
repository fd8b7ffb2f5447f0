/*
 * Lets a GameObject carry a mission definition model, set through PopulateFromModel.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_MissionDefinitionInfo : MonoBehaviour
	{
		public MissionDefinitionInfo missionDefinitionInfo;

		public void PopulateFromModel(MissionDefinitionInfo mdi)
		{
			missionDefinitionInfo = mdi;
		}
	}
}
