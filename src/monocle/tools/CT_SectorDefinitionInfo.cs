/*
 * Lets a GameObject carry a sector definition model, set through PopulateFromModel.
 */
using UnityEngine;
 
namespace jalvabex.prirovex.monocle.tools
{
	public class CT_SectorDefinitionInfo : MonoBehaviour
	{
		public SectorDefinitionInfo sectorDefinitionInfo;
 
		public void PopulateFromModel(SectorDefinitionInfo sdi)
		{
			sectorDefinitionInfo = sdi;
		}
	}
}
