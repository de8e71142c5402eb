using UnityEngine;

namespace QUARENEX.Managers
{
	/// <summary>
	/// Music and sound effects. Nothing is audible in this build: it keeps the volumes and the
	/// names of the music and the last sound that would play.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public float MusicVolume;
		public float SoundVolume;

		public string CurrentMusic { get; private set; }
		public string LastSound { get; private set; }
		public bool IsPaused { get; private set; }

		public void Play(string soundName)
		{
			LastSound = soundName;
		}

		public void PlayMusic(string musicName)
		{
			CurrentMusic = musicName;
		}

		public void PlayButtonGeneral()
		{
			Play("SFX_button_general");
		}

		public void PlayButtonClose()
		{
			Play("SFX_button_close");
		}

		public void PlayButtonCollect()
		{
			Play("SFX_button_collect");
		}

		/// <summary>
		/// Pauses all audio, e.g. while a video ad plays.
		/// </summary>
		public void Pause()
		{
			IsPaused = true;
		}

		public void Resume()
		{
			IsPaused = false;
		}
	}
}
