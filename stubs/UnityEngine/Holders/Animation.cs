// Stand-in for Unity's legacy UnityEngine.Animation and AnimationState: plays the clip of the asked name among its clips
// (m_Animations, as the prefab sets them), firing the clip's events as its time passes them; a clip that does not loop
// stops at its end. A name it has no clip for is played as a bare state that fires nothing.
using System.Collections.Generic;
using System.Linq;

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
		private AnimationClip[] m_Animations = new AnimationClip[0];
		private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		private string m_playing;

		public AnimationState this[string name]
		{
			get
			{
				if (!m_states.TryGetValue(name, out AnimationState state))
				{
					state = new AnimationState { name = name, clip = m_Animations.FirstOrDefault(c => c.name == name) };
					m_states[name] = state;
				}
				return state;
			}
		}

		public bool Play(string animation)
		{
			this[animation].time = 0f;
			m_playing = animation;
			AnimationLoop.Add(this, Step);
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

		private void Step()
		{
			AnimationState state = m_playing == null ? null : this[m_playing];
			if (state?.clip == null || state.clip.length <= 0f) return;
			float from = state.time;
			state.time += Time.deltaTime;
			state.clip.FireEvents(gameObject, from, state.time);
			if (state.time < state.clip.length) return;
			if (state.clip.wrapMode == WrapMode.Loop)
			{
				state.time -= state.clip.length;
				state.clip.FireEvents(gameObject, -1f, state.time);
			}
			else if (m_playing == state.name)
			{
				m_playing = null;
			}
		}
	}
}
