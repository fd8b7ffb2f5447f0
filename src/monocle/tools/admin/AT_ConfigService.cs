/*
 * Wraps a config loader prefab for the injection framework. After injection it instantiates the
 * loader, parents it under the context view and relays the loader's loaded event as
 * LocalConfigurationLoadedSignal. LoadLocalConfigs depends on PostConstruct having run, because
 * conf is null until then.
 */
using UnityEngine;
using LitJson;
using strange.extensions.context.api;

namespace jalvabex.prirovex.monocle.tools.admin
{
    using jalvabex.prirovex.sharedcomponents.core;

    public class AT_ConfigService : ILocalConfigService
    {
        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject contextView { get; set; }
        [Inject]
        public LocalConfigurationLoadedSignal confLoadedSignal { get; set; }

        public ConfigLoader conf { get; private set; }

        public AT_ConfigService () {
            Debug.Log("Building AdminToolConfigService");
        }


        /// <summary>
        /// Runs after injection, so contextView and confLoadedSignal are available here but not in
        /// the constructor.
        /// </summary>
        [PostConstruct]
        public void PostConstruct () {
            conf = Object.Instantiate(Resources.Load("AdminTool/AT_ConfigLoader", typeof (AT_ConfigLoader))) as AT_ConfigLoader;
            conf.transform.parent = contextView.transform;
            conf.OnGameConfigurationLoaded += (c) => {
                confLoadedSignal.Dispatch();
            };
        }

        public void LoadLocalConfigs () {
            Debug.Log("LocalConfigService LoadLocalConfigs");
            conf.Load();
        }

        public void LoadLocalConfigs(ServerEnvironment env)
        {
            // The override stays set on the loader for later calls. Once a config has loaded, the
            // loader reuses it whatever environment is passed.
            conf.EditorEnvironmentOverride = env;
            LoadLocalConfigs();
        }

    }
}
