using System;
using UnityEngine;
using LitJson;
using System.Linq;
using System.Collections.Generic;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;

namespace jalvabex.prirovex.sharedcomponents.core
{
    /// <summary>
    /// Local embedded config loader
    /// </summary>
    public class EmbeddedAssets
    {
        /// <summary>
        /// The list of additionally generted files that need to be loaded.
        /// </summary>
        public string[] embeddedBundles { get; set; }

        /// <summary>
        /// Gets the embedded bundles as a list.
        /// </summary>
        /// <returns>The bundles list.</returns>
        public List<string> GetBundlesList()
        {
            // Returns a new list on each call. embeddedBundles must not be null.
            return embeddedBundles.ToList();
        }
    }

    /// <summary>
    /// The base class returns the shared defaults. Subclasses override config and embeddedAssets
    /// and call OnLoaded once loading finishes.
    /// </summary>
    public abstract class ConfigLoader : MonoBehaviour
    {
        /// <summary>
        /// Manual server override, just for debugging, default value is invalid
        /// </summary>
        /// <value>The editor environment override.</value>
        public ServerEnvironment EditorEnvironmentOverride;
        /// <summary>
        /// Gets the config.
        /// </summary>
        /// <value>The config.</value>
        public virtual LocalConfiguration config { get { return DEFAULT_CONFIG; } }
        /// <summary>
        /// Gets the embedded assets.
        /// </summary>
        /// <value>The embedded assets.</value>
        public virtual EmbeddedAssets embeddedAssets { get { return DEFAULT_EMBEDDED; } }

        /// <summary>
        /// Loads the configuration files.
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Starts with an empty delegate, so the event can be raised with no null check.
        /// </summary>
        public event Action<LocalConfiguration> OnGameConfigurationLoaded = delegate { };

        /// <summary>
        /// Shared static default. NONE marks that no configuration was loaded, and changing this
        /// object affects every loader.
        /// </summary>
        protected static LocalConfiguration DEFAULT_CONFIG =
           new LocalConfiguration() { environment = ServerEnvironment.NONE };

        /// <summary>
        /// An empty array, so GetBundlesList returns an empty list instead of throwing.
        /// </summary>
        protected static EmbeddedAssets DEFAULT_EMBEDDED =
            new EmbeddedAssets() { embeddedBundles = new string[0] };

        protected void OnLoaded()
        {
            // Goes through the virtual config, so subclasses pass their loaded data or the
            // default.
            OnGameConfigurationLoaded(this.config);
        }
    }

    public class LocalConfigContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // One service instance is shared across all StrangeIoC contexts.
            injectionBinder.Bind<ILocalConfigService>().To<LocalConfigService>().ToSingleton().CrossContext();
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // The signal is a cross-context singleton, so listeners in any context receive the
            // same instance.
            injectionBinder.Bind<LocalConfigurationLoadedSignal>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
}
