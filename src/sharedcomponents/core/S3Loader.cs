using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Prefab component ("S3Loader" in Resources) that downloads one text file and calls back with
	/// its text, or with the error. One loader serves one download and removes itself afterwards.
	/// </summary>
	public class S3Loader : MonoBehaviour
	{
		public void LoadFromS3(string url, Action<string> completeCallback, Action<string> failureCallback = null)
		{
			StartCoroutine(Download(url, completeCallback, failureCallback));
		}

		private IEnumerator Download(string url, Action<string> completeCallback, Action<string> failureCallback)
		{
			UnityWebRequest uwr = UnityWebRequest.Get(url);
			yield return uwr.Send();

			if (uwr.isError || uwr.responseCode < 200 || uwr.responseCode > 299)
			{
				string error = uwr.isError ? uwr.error : "HTTP " + uwr.responseCode;
				Debug.LogWarningFormat("[S3Loader] Failed to download {0}: {1}", url, error);
				if (failureCallback != null)
				{
					failureCallback(error);
				}
			}
			else if (completeCallback != null)
			{
				completeCallback(uwr.downloadHandler.text);
			}

			Destroy(gameObject);
		}
	}
}
