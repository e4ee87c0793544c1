// Stand-in for Unity's legacy UnityEngine.Animation and AnimationState (play/stop state holder; animates nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length => clip == null ? 0f : clip.length;
		public float time { get; set; }
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		private string m_playing;

		public AnimationState this[string name]
		{
			get
			{
				if (!m_states.TryGetValue(name, out AnimationState state))
				{
					state = new AnimationState { name = name };
					m_states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation)
		{
			this[animation].time = 0f;
			m_playing = animation;
			return true;
		}

		public void Stop()
		{
			m_playing = null;
		}

		public void Stop(string name)
		{
			if (m_playing == name)
			{
				m_playing = null;
			}
		}
	}
}
