using System;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The native platform sign-in (Google Play Games / Game Center) with no platform account on
	/// the device: not signed in, no credentials, achievements and scores not recorded, until
	/// SignIn gives it an account.
	/// </summary>
	public class NativePlatformAuthUtil
	{
		private AuthRequest.AuthType authType = AuthRequest.AuthType.ANONYMOUS;
		private string playerID;
		private string playerName;
		private string credentials;

		/// <summary>
		/// Signs in the given platform account (as the platform's own sign-in would).
		/// </summary>
		public void SignIn(AuthRequest.AuthType authType, string playerID, string playerName, string credentials)
		{
			this.authType = authType;
			this.playerID = playerID;
			this.playerName = playerName;
			this.credentials = credentials;
		}

		public bool IsAuthenticated()
		{
			return !string.IsNullOrEmpty(credentials);
		}

		/// <summary>
		/// The platform's auth type; ANONYMOUS while no platform account is signed in.
		/// </summary>
		public AuthRequest.AuthType GetCurrentAuthType()
		{
			return authType;
		}

		public string GetNativePlayerID()
		{
			return playerID;
		}

		public string GetNativePlayerName()
		{
			return playerName;
		}

		public void LogOut()
		{
			authType = AuthRequest.AuthType.ANONYMOUS;
			playerID = null;
			playerName = null;
			credentials = null;
		}

		/// <summary>
		/// Calls successCallback with the signed-in account's credentials, else errorCallback.
		/// </summary>
		public void FetchNativePlatformAuthCredentials(Action<string> successCallback, Action<string> errorCallback, bool interactive)
		{
			if (IsAuthenticated())
			{
				successCallback(credentials);
			}
			else
			{
				errorCallback("Not signed in to a native platform account");
			}
		}

		public void RecordAchievementCompleted(string achievementID)
		{
			if (IsAuthenticated())
			{
				Debug.LogFormat("[NativePlatformAuth] Achievement {0} completed for {1}", achievementID, playerID);
			}
		}

		public void RecordLeaderboardScore(string leaderboardID, long score)
		{
			if (IsAuthenticated())
			{
				Debug.LogFormat("[NativePlatformAuth] Score {0} on {1} for {2}", score, leaderboardID, playerID);
			}
		}

		public void ShowNativeAchievementsUI()
		{
			Debug.Log("[NativePlatformAuth] No native achievements UI to show");
		}
	}
}
