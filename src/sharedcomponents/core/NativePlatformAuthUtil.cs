using System;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The native platform sign-in (Google Play Games / Game Center) with no platform account on
	/// the device: never signed in, no credentials, achievements and scores not recorded.
	/// </summary>
	public class NativePlatformAuthUtil
	{
		public bool IsAuthenticated()
		{
			return false;
		}

		/// <summary>
		/// ANONYMOUS: no platform account is signed in.
		/// </summary>
		public AuthRequest.AuthType GetCurrentAuthType()
		{
			return AuthRequest.AuthType.ANONYMOUS;
		}

		public string GetNativePlayerID()
		{
			return null;
		}

		public string GetNativePlayerName()
		{
			return null;
		}

		/// <summary>
		/// Nobody is signed in, so there is nobody to sign out.
		/// </summary>
		public void LogOut()
		{
		}

		/// <summary>
		/// There is no signed-in account, so the error callback is called.
		/// </summary>
		public void FetchNativePlatformAuthCredentials(Action<string> successCallback, Action<string> errorCallback, bool interactive)
		{
			errorCallback("Not signed in to a native platform account");
		}

		/// <summary>
		/// Not recorded: no platform account is signed in.
		/// </summary>
		public void RecordAchievementCompleted(string achievementID)
		{
		}

		/// <summary>
		/// Not recorded: no platform account is signed in.
		/// </summary>
		public void RecordLeaderboardScore(string leaderboardID, long score)
		{
		}

		public void ShowNativeAchievementsUI()
		{
			Debug.Log("[NativePlatformAuth] No native achievements UI to show");
		}
	}
}
