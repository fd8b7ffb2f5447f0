using UnityEngine;
using strange.extensions.context.api;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The game's local configuration service: a LocalConfigLoader under the context view reads
	/// StreamingAssets/config.json and embeddedAssets.json, and each completed load dispatches
	/// LocalConfigurationLoadedSignal.
	/// </summary>
	public class LocalConfigService : ILocalConfigService
	{
		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }

		[Inject]
		public LocalConfigurationLoadedSignal confLoadedSignal { get; set; }

		public ConfigLoader conf { get; private set; }

		public LocalConfigService()
		{
			Debug.Log("Building LocalConfigService");
		}

		[PostConstruct]
		public void PostConstruct()
		{
			GameObject go = new GameObject("LocalConfigLoader");
			go.transform.parent = contextView.transform;

			conf = go.AddComponent<LocalConfigLoader>();
			conf.OnGameConfigurationLoaded += (c) =>
			{
				confLoadedSignal.Dispatch();
			};
		}

		public void LoadLocalConfigs()
		{
			Debug.Log("LocalConfigService LoadLocalConfigs");
			conf.Load();
		}
	}
}
