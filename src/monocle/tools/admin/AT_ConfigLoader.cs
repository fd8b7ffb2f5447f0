/*
 * Loads the local configuration JSON for one server environment from the streaming assets folder
 * and then calls OnLoaded. A path that contains a scheme is fetched with WWW; any other path is
 * read from disk. The parsed result is kept, so later Load calls reuse it instead of reading the
 * file again.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using LitJson;

namespace jalvabex.prirovex.monocle.tools.admin
{
    using jalvabex.prirovex.sharedcomponents.core;

	public class AT_ConfigLoader : ConfigLoader {
		private LocalConfiguration _config;

		public override LocalConfiguration config { 
			get {
				// Until a load succeeds, callers get DEFAULT_CONFIG instead of null.
				return _config != null ? _config : DEFAULT_CONFIG;
			}
 		}
		public override EmbeddedAssets embeddedAssets { get {
                return DEFAULT_EMBEDDED;
            }
        }


		public override void Load () {
			StartCoroutine(DoLoad());
		}

		private IEnumerator DoLoad () {
			// Already loaded: wait one frame, then call OnLoaded again without rereading anything.
			if(_config != null) {
				yield return null;
				OnLoaded();
			} else {
                var env = (EditorEnvironmentOverride != ServerEnvironment.NONE) 
                            ? EditorEnvironmentOverride 
                            : ServerEnvironment.DEV;

                if(EditorEnvironmentOverride != ServerEnvironment.NONE)
                {
                    Debug.LogWarningFormat("[Admin ConfigLoader] Overriding server environment with value {0}", EditorEnvironmentOverride);
                }

				// For ServerEnvironment.DEV this builds "_dev", so the path ends in
				// "config_dev.json".
				var envString = string.Format("_{0}", System.Enum.GetName(typeof(ServerEnvironment), env).ToLower());
				string configPath = string.Format("{0}/config{1}.json", Application.streamingAssetsPath, envString);
				// This path is only logged below and is not read in this method.
				string embeddedAssetsPath = string.Format("{0}/embeddedAssets.json", Application.streamingAssetsPath);

                Debug.LogFormat("configPath: {0}", configPath);
                Debug.LogFormat("embeddedAssetsPath: {0}", embeddedAssetsPath);

                if (configPath.Contains("://")) {
                    Debug.Log("Loading config as URL");
                    var www = new WWW(configPath);
                    yield return www;
                    // On an error the exception ends the coroutine, so _config stays null and
                    // OnLoaded is not called.
                    if (www.error != null) {
                        throw new System.Exception("failed to load config file: " + www.error);
                    }

                    string configJsonText = www.text;
                    _config = JsonMapper.ToObject<LocalConfiguration>(configJsonText);
                } else {
                    Debug.Log("Loading env as file");
                    yield return null;
                    string configJsonText = File.ReadAllText(configPath);
                    _config = JsonMapper.ToObject<LocalConfiguration>(configJsonText);
                }

                OnLoaded();
			}
		}
	}
}
