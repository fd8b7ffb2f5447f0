using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle.tools.admin{
	/// <summary>
	/// This keeps a stack of screens in which only the last one is active. Pushing hides the
	/// previous top, and popping the top shows the one below it.
	/// </summary>
	public class AT_ScreenMaster : MonoBehaviour {
		private LinkedList<AT_Screen> stack = new LinkedList<AT_Screen>();

		/**
		 * 1. deactivate the one before this
		 * 2. add the new one
		 * 3. activate the new one
		 */
		public void AddScreen(AT_Screen screen){
			stack.Remove (screen);
			if (stack.Count > 0) {
				stack.Last.Value.gameObject.SetActive (false); //1
			}
			stack.AddLast (screen); //2
			screen.gameObject.SetActive (true); //3

			// hacky sack
			RectTransform rect = screen.transform as RectTransform;
			Transform trans   = rect.parent;
			rect.SetParent (this.transform.parent);
			rect.sizeDelta = Vector2.one;
			rect.SetParent (trans, true);

			// The screen goes behind its siblings, and its parent container is brought to the
			// front of its own siblings.
			rect.SetAsFirstSibling();
			screen.transform.parent.SetAsLastSibling();
		}

		/**
		 * 1. deactivate the top of the stack
		 * 2. activate the one before it
		 */
		public void RemoveScreen(AT_Screen screen){
			if (stack.Count < 1) {
				Debug.Log ("Tried to remove screen when none in stack.");
				return;
			}

			if(stack.Last.Value.Equals(screen)){
				stack.RemoveLast ();
				screen.gameObject.SetActive (false);
				if (stack.Count > 0) {
					stack.Last.Value.gameObject.SetActive (true);
				}
			} else {
				// A screen that is not on top is unlinked silently, with no activation changes.
				// Removing a screen that is not in the stack does nothing.
				stack.Remove (screen);
			}
		}
	}
}
