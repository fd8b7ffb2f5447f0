/*
 * Payload for the show signal; finishedLoadingCallback receives a string when loading completes.
 */
using System;

namespace jalvabex.prirovex.monocle
{
	public class CharacterRenderViewParams : jalvabex.prirovex.sharedcomponents.core.IViewParams
	{
		public bool enabled;
		public string cardDefinitionID;
		public bool showCharacterBase;
		public bool ignorePlayerInventory;
		public Action<string> finishedLoadingCallback;
	}
}
