/*
 * Declares a component that tags an object with an asset ID and folder path, an empty prop subtype
 * of it, and a panel that holds button templates, content parents, a builder, a button pool and an
 * asset list.
 */
using jalvabex.prirovex.monocle.assets;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monoclesandbox
{
	public class SandboxAssetInfo : MonoBehaviour
	{
		[SerializeField] public string assetID = string.Empty;
		/// <summary>
		/// Stays public and serialized but is kept out of the Inspector.
		/// </summary>
		[HideInInspector] public string assetFolderPath = string.Empty;
	}
	
	/// <summary>
	/// Adds no members, so only its type tells it apart from SandboxAssetInfo.
	/// </summary>
	public class SandboxPropAssetInfo : SandboxAssetInfo { }

	public class BuildCharacterButtonsPanel : MonoBehaviour
	{
		[SerializeField] private Button buttonReference = null;
		[SerializeField] private Button clearButtonReference = null;
		[SerializeField] private Button pingButtonReference = null;

		[SerializeField] private Transform contentParent = null;

		[Header("Animation")]
		[SerializeField] private Button skillAnimButtonReference = null;
		[SerializeField] private Transform skillContentParent = null;

		AssetConstructTestBuilder builder = null;
		List<Button> buttonPool;

		List<CharacterAssetDefinition> assets;
	}
}
