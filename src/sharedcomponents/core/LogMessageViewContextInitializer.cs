using UnityEngine;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Shares LogMessageSignal&lt;LogType, string&gt; across contexts and feeds it every message
	/// written to the Unity log, so the debug log panel can show them.
	/// </summary>
	public class LogMessageViewContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			injectionBinder.Bind<LogMessageSignal<LogType, string>>().ToSingleton().CrossContext();
		}

		/// <summary>
		/// The signal is fetched once the bindings are all in place, and relays each log message
		/// with its type.
		/// </summary>
		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			LogMessageSignal<LogType, string> logMessageSignal = injectionBinder.GetInstance<LogMessageSignal<LogType, string>>();

			Application.logMessageReceived += (string logString, string stackTrace, LogType logType) =>
			{
				logMessageSignal.Dispatch(logType, logString);
			};
		}
	}
}
