using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.audiomanager
{
	/// <summary>
	/// The game's audio switchboard: UI sounds, one-shot clips, the current music track and the
	/// music and sound-effect switches (kept in PlayerPrefs). Created on first use under its own
	/// GameObject, so GetInstance never returns null. Playing follows the switches: with SFX off
	/// no sound or clip is started, and the SFX group's sources are disabled.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public enum UISoundTypes
		{
			Nav_Click,
			Nav_Select,
			Nav_Forward,
			Nav_Dismiss,
			Nav_Error,
			Nav_OpenTab,
			Nav_CloseTab,
			Character_Level_Up,
			Character_Evo_Up,
			Player_Level_Up,
			Equipment_Crafted,
			Quest_Claim,
			Guild_Join,
			Combat_Victory
		}

		private enum MusicTrack
		{
			None,
			UI,
			Combat
		}

		private const string MUSIC_ENABLED_KEY = "AUDIO_MUSIC_ENABLED";
		private const string SFX_ENABLED_KEY = "AUDIO_SFX_ENABLED";

		private static AudioManager instance;

		private List<AudioSource> sfxGroup = new List<AudioSource>();
		private MusicTrack currentTrack = MusicTrack.None;

		public static AudioManager GetInstance()
		{
			if (instance == null)
			{
				instance = new GameObject("AudioManager").AddComponent<AudioManager>();
			}
			return instance;
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		public bool IsMusicEnabled()
		{
			return PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) == 1;
		}

		public bool IsSfxEnabled()
		{
			return PlayerPrefs.GetInt(SFX_ENABLED_KEY, 1) == 1;
		}

		public void ToggleMusicEnabled()
		{
			PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, IsMusicEnabled() ? 0 : 1);
			Debug.LogFormat("[AudioManager] Music {0}, track {1}", IsMusicEnabled() ? "on" : "off", currentTrack);
		}

		public void ToggleSFXEnabled()
		{
			PlayerPrefs.SetInt(SFX_ENABLED_KEY, IsSfxEnabled() ? 0 : 1);
			UpdateSfxGroup();
		}

		public void StartUIMusic()
		{
			currentTrack = MusicTrack.UI;
		}

		public void StartCombatMusic()
		{
			currentTrack = MusicTrack.Combat;
		}

		public void PlaySoundForUI(UISoundTypes sound)
		{
			if (IsSfxEnabled())
			{
				Debug.LogFormat("[AudioManager] UI sound {0}", sound);
			}
		}

		/// <summary>
		/// A null clip is skipped.
		/// </summary>
		public void PlayOneShotClip(AudioClip clip)
		{
			if (clip != null && IsSfxEnabled())
			{
				Debug.LogFormat("[AudioManager] Clip {0}", clip.name);
			}
		}

		/// <summary>
		/// The source follows the SFX switch from now on.
		/// </summary>
		public void AddAudioSourceToSfxGroup(AudioSource source)
		{
			if (source != null && !sfxGroup.Contains(source))
			{
				sfxGroup.Add(source);
				source.enabled = IsSfxEnabled();
			}
		}

		private void UpdateSfxGroup()
		{
			sfxGroup.RemoveAll(source => source == null);
			foreach (AudioSource source in sfxGroup)
			{
				source.enabled = IsSfxEnabled();
			}
		}
	}
}
