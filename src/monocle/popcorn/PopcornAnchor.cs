/*
 * Empty component that adds no behaviour to the object it is attached to.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle.popcorn
{
    public class PopcornAnchor : MonoBehaviour
    {
		
	}
}
