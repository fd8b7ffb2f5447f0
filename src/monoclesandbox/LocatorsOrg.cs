using jalvabex.prirovex.sharedcomponents;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Monobehavior for holding a list of transforms as one object running in edit mode.
    /// </summary>
    [ExecuteInEditMode]
    public class LocatorsOrg : MonoBehaviour
    {
        [Reorderable]
        [SerializeField] private Transform[] locators;

        public Transform[] Locators { get { return locators; } }

        public int GetNumLocators()
        {
            // Throws if the locators array was never assigned.
            return locators.Length;
        }

        public Transform GetLocator(int index)
        {
            // An out-of-range index returns null instead of throwing; callers must check for null.
            if (index >= 0 && index < locators.Length)
            {
                return locators[index];
            }
            return null;
        }
    }
}
