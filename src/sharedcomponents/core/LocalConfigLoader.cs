/*
 * Loads config.json and embeddedAssets.json from the streaming assets folder in a coroutine,
 * parses them with LitJson and then raises OnLoaded. Load only starts the coroutine, so results
 * arrive at least one frame later through OnGameConfigurationLoaded. A second Load reuses the
 * parsed config instead of reading the files again.
 */
using System;
using System.IO;
using UnityEngine;
using LitJson;
using System.Collections;

namespace jalvabex.prirovex.sharedcomponents.core
{
    public class LocalConfigLoader : ConfigLoader
    {
        private LocalConfiguration _config;

        private EmbeddedAssets _embeddedAssets;

        /// <summary>
        /// Until a load succeeds, these return the shared defaults: environment NONE and an empty
        /// bundle list.
        /// </summary>
        public override LocalConfiguration config { get { return _config != null ? _config : DEFAULT_CONFIG; } }

        public override EmbeddedAssets embeddedAssets { get { return _embeddedAssets != null ? _embeddedAssets : DEFAULT_EMBEDDED; } }

        public override void Load()
        {
            StartCoroutine(DoLoad());
        }

        private IEnumerator DoLoad()
        {
            if (this._config != null)
            {
                // avoid synchronous issues with child-class signal activation.
                // If we're expecting a coroutine, follow all coroutine rules.
                yield return null;
                OnLoaded();
            }
            else
            {
                string configPath = String.Format("{0}/config.json", Application.streamingAssetsPath);
                string embeddedAssetsPath = String.Format("{0}/embeddedAssets.json", Application.streamingAssetsPath);
                Debug.LogFormat("configPath: {0}", configPath);
                Debug.LogFormat("embeddedAssetsPath: {0}", embeddedAssetsPath);

                string configJsonText;
                // A path containing :// is a URL and must be fetched with WWW; a plain path can be
                // read straight from disk.
                if (configPath.Contains("://") == true)
                {

                    Debug.Log("Loading config as URL");
                    WWW www = new WWW(configPath);
                    yield return www;

                    if (www.error != null)
                    {
                        // Throwing ends the coroutine, so OnLoaded never fires and _config stays
                        // null, which lets a later Load try again.
                        throw new Exception("failed to load config file: " + www.error);
                    }
                    configJsonText = www.text;
                }
                else
                {
                    Debug.Log("Loading env as file");
                    yield return null; // Still run this as coroutine
                    configJsonText = File.ReadAllText(configPath);
                }

                string embeddedAssetsJsonText;
                // Makes the same URL-or-file choice as for config.json, separately for the second
                // file.
                if (embeddedAssetsPath.Contains("://") == true)
                {
                    Debug.Log("Loading embedded assets as URL");
                    WWW www = new WWW(embeddedAssetsPath);
                    yield return www;

                    if (www.error != null)
                    {
                        throw new Exception("failed to load embedded assets file: " + www.error);
                    }
                    embeddedAssetsJsonText = www.text;
                }
                else
                {
                    Debug.Log("Loading embedded assets as file");
                    yield return null; // Still run this as coroutine
                    embeddedAssetsJsonText = File.ReadAllText(embeddedAssetsPath);
                }

                // Both texts are read before either is parsed, and OnLoaded fires only after both
                // parses succeed, so listeners see the loaded config rather than the default.
                this._config = JsonMapper.ToObject<LocalConfiguration>(configJsonText);
                this._embeddedAssets = JsonMapper.ToObject<EmbeddedAssets>(embeddedAssetsJsonText);

                OnLoaded();
            }
        }
    }
}
