using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Prefab component ("LocalizationManagerInitializer" in Resources) that brings up the
	/// localization manager before any strings are loaded into it.
	/// </summary>
	public class LocalizationManagerInitializer : MonoBehaviour
	{
		public void Initialize()
		{
			LocalizationManager manager = LocalizationManager.GetInstance();
			Debug.LogFormat("[LocalizationManagerInitializer] Language {0}, strings file {1}",
				manager.GetDesiredLanguageCode(), manager.GetFilenameForDesiredLanguage());
		}
	}
}
