/*
 * An empty MonoBehaviour: its constructor, Start and Update do nothing.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle.combat
{
	public class SkillActionEffect : MonoBehaviour
	{
		public SkillActionEffect()
		{
		}
		
		void Start()
		{
		}
		
	    void Update()
	    {
	        
	    }
	}

}
