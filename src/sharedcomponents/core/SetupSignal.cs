/*
 * Parameterless signal bound to SetupGameCommand, which runs only once.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
	public class SetupSignal : Signal {
		public SetupSignal () {}
	}
}
