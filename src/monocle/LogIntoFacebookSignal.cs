using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Bound as LogIntoFacebookSignal&lt;LogIntoFacebookParams&gt;: asks for a Facebook login.
	/// </summary>
	public class LogIntoFacebookSignal<T> : Signal<T> {}
}
