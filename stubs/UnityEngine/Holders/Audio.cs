// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioListener (playback state holders that follow
// unscaled game time; output no sound).
namespace UnityEngine
{
	/// <summary>
	/// AudioSource keeps only play, pause and start times and derives isPlaying and time from
	/// unscaled game time.
	/// </summary>
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		private bool m_playing;
		private bool m_paused;
		private float m_startTime;
		private float m_pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && (clip == null || Time.unscaledTime - m_startTime >= clip.length))
				{
					m_playing = false;
				}
				return m_playing;
			}
		}

		public float time
		{
			get
			{
				if (m_paused)
				{
					return m_pausedAt;
				}
				if (!isPlaying)
				{
					return 0f;
				}
				float elapsed = Time.unscaledTime - m_startTime;
				return loop && clip != null && clip.length > 0f ? elapsed % clip.length : elapsed;
			}
			set
			{
				m_startTime = Time.unscaledTime - value;
				m_pausedAt = value;
			}
		}

		public void Play()
		{
			m_startTime = Time.unscaledTime - (m_paused ? m_pausedAt : 0f);
			m_paused = false;
			m_playing = clip != null;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				m_pausedAt = time;
				m_paused = true;
				m_playing = false;
			}
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
		}

		/// <summary>
		/// Does nothing, where Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
		}
	}
}
