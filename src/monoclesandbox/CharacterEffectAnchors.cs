/*
 * Keeps anchor transforms under this object matched to locator transforms in the character
 * hierarchy. Each LateUpdate copies the parent locator's position, rotation and local scale onto
 * every active anchor, so effects placed on anchors follow the locators. Anchors are built in the
 * editor through context-menu commands that create one container object per locator under this
 * transform. OnValidate keeps each entry's display name in step with its child.
 */
using jalvabex.prirovex.sharedcomponents;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Monobehavior for organizing effect anchors on a battle character.
    /// </summary>
    public class CharacterEffectAnchors : MonoBehaviour
    {
        [System.Serializable]
        public class Anchor
        {
            [HideInInspector] public string name;
            public Transform parent;
            public Transform child;

            /// <summary>
            /// The child must not be null, because its name is copied at construction.
            /// </summary>
            public Anchor(Transform parent, Transform child)
            {
                this.parent = parent;
                this.child = child;
                this.name = child.name;
            }

            /// <summary>
            /// Called by the owning component, since Anchor is a plain serializable class. An
            /// inactive child keeps its last pose, and scale is copied local to local.
            /// </summary>
            public void LateUpdate()
            {
                if (child.gameObject.activeInHierarchy)
                {
                    child.position = parent.position;
                    child.rotation = parent.rotation;
                    child.localScale = parent.localScale;
                }
            }
        }

        [Reorderable]
        public List<Anchor> anchorList = new List<Anchor>();

        /// <summary>
        /// LateUpdate runs after animation is evaluated, so anchors pick up the locators' pose from
        /// the same frame.
        /// </summary>
        private void LateUpdate()
        {
            foreach (var anchor in anchorList)
            {
                anchor.LateUpdate();
            }
        }

        private void OnValidate()
        {
            // Keeps each anchor's display name in line with its child transform.
            foreach (var anchor in anchorList)
            {
                if (anchor.child == null)
                {
                    anchor.name = "Empty";
                    continue;
                }

                if (anchor.name != anchor.child.name)
                {
                    anchor.name = anchor.child.name;
                }
            }
        }

        [ContextMenu("Autofill Anchor List")]
        public void AutofillAnchorList()
        {
            // Empties the list but leaves earlier anchor objects in place. The HierarchyIsClear
            // validator disables this menu entry until this transform has no children.
            anchorList.Clear();
            
            List<Transform> locatorTransforms = new List<Transform>();
            // Needs a parent. The search starts from the parent and takes every transform whose
            // name contains "_loc", so "hand_loc" becomes an anchor named "hand_anchor".
            Transform[] allTransforms = transform.parent.GetComponentsInChildren<Transform>();

            foreach (var item in allTransforms)
            {
                if (item.name.Contains("_loc"))
                {
                    locatorTransforms.Add(item);
                }
            }

            foreach (var location in locatorTransforms)
            {
                // The container starts at the locator's world pose before the Anchor pairs them.
                GameObject anchorContainer = new GameObject(location.name);
                anchorContainer.transform.SetParent(transform);
                anchorContainer.transform.position = location.transform.position;
                anchorContainer.transform.rotation = location.transform.rotation;
                anchorContainer.transform.localScale = location.transform.localScale;

                anchorContainer.name = anchorContainer.name.Replace("_loc", "_anchor");

                anchorList.Add(new Anchor(location, anchorContainer.transform));
            }
        }

        [ContextMenu("Add in Mesh Root Anchor")]
        public void AddBarycentricAnchor()
        {
            // Adds one anchor that follows the mesh root and keeps the existing anchors, so it
            // also runs when children already exist.
            List<Transform> locatorTransforms = new List<Transform>();
            // The mesh root is the parent whose hierarchy AutofillAnchorList searches.
            locatorTransforms.Add(transform.parent);

            foreach (var location in locatorTransforms)
            {
                GameObject anchorContainer = new GameObject(location.name);
                anchorContainer.transform.SetParent(transform);
                anchorContainer.transform.position = location.transform.position;
                anchorContainer.transform.rotation = location.transform.rotation;
                anchorContainer.transform.localScale = location.transform.localScale;

                // The mesh root's name stays unchanged unless it contains "_loc".
                anchorContainer.name = anchorContainer.name.Replace("_loc", "_anchor");

                anchorList.Add(new Anchor(location, anchorContainer.transform));
            }
        }

        /// <summary>
        /// Validator for the Autofill menu item. Unity enables the item only while this returns
        /// true, that is, while this transform has no children.
        /// </summary>
        [ContextMenu("Autofill Anchor List", true)]
        public bool HierarchyIsClear()
        {
            return transform.childCount == 0;
        }
    }
}
