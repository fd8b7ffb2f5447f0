/*
 * Exposes a single Text label for the scene to assign.
 */
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class DebugLogElement : MonoBehaviour
    {
        public Text textLabel;
    }
}
