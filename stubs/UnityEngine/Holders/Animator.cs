// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, AnimationClip,
// StateMachineBehaviour and the controller asset an Animator runs (RuntimeAnimatorController; the editor's
// AnimatorController and AnimatorState hold its states). An Animator with a controller runs it each frame: it enters
// the controller's first state, moves to the state whose bool parameter is set once the current state's is cleared
// (each state is reached from any state on its own bool), and calls the states' behaviours' OnStateEnter,
// OnStateUpdate and OnStateExit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	/// <summary>A clip: its length, whether it loops, and the events it fires (a message to the animated object's scripts at
	/// a time of the clip). The stand-in's constructor takes what a clip file holds.</summary>
	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

		public AnimationClip()
		{
		}

		public AnimationClip(string name, float length, WrapMode wrapMode, params AnimationEvent[] events)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
			this.events = events;
		}

		/// <summary>Fires the events between two times of the clip (after from, up to to), on the object's scripts.</summary>
		internal void FireEvents(GameObject target, float from, float to)
		{
			foreach (AnimationEvent e in events)
			{
				if (e.time > from && e.time <= to) target.SendMessage(e.functionName, e.stringParameter);
			}
		}
	}

	/// <summary>The animation components that play (Animator, Animation), stepped at the start of each frame.</summary>
	internal static class AnimationLoop
	{
		private static readonly List<(Behaviour owner, Action step)> s_running = new List<(Behaviour, Action)>();

		static AnimationLoop()
		{
			Host.frameStart += () =>
			{
				s_running.RemoveAll(r => !r.owner);
				foreach (var (owner, step) in s_running.ToArray())
				{
					if (owner && owner.isActiveAndEnabled) step();
				}
			};
		}

		internal static void Add(Behaviour owner, Action step)
		{
			if (!s_running.Any(r => r.owner == owner)) s_running.Add((owner, step));
		}
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == fullPathHash || hash == shortNameHash;
		}
	}

	/// <summary>A state of a controller: its name and the StateMachineBehaviours that run in it.</summary>
	public class AnimatorState
	{
		public string name;
		public Type[] behaviours;

		public AnimatorState(string name, params Type[] behaviours)
		{
			this.name = name;
			this.behaviours = behaviours;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal AnimatorState[] m_states = new AnimatorState[0];
	}

	/// <summary>The controller asset as the editor writes it: its states, the first being the entry state.</summary>
	public class AnimatorController : RuntimeAnimatorController
	{
		public AnimatorController(string name, params AnimatorState[] states)
		{
			this.name = name;
			m_states = states;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class Animator : Behaviour
	{
		private const string BaseLayerName = "Base Layer";
		private const float StateLength = 1f;

		private static readonly uint[] s_crcTable = CreateCrcTable();

		private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();

		private RuntimeAnimatorController m_Controller;
		[NonSerialized] private AnimatorState m_state;
		[NonSerialized] private Dictionary<AnimatorState, StateMachineBehaviour[]> m_behaviours;

		private bool m_hasState;
		private int m_fullPathHash;
		private int m_shortNameHash;
		private float m_stateStartTime;
		private float m_stateStartNormalizedTime;

		public float speed { get; set; } = 1f;

		internal string currentStateName { get; private set; }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get => m_Controller;
			set
			{
				m_Controller = value;
				m_state = null;
			}
		}

		internal override void OnBecameActive()
		{
			AnimationLoop.Add(this, Step);
		}

		/// <summary>One update of the controller: the entry state first, a change of state, else the current state's update.</summary>
		private void Step()
		{
			if (m_Controller == null || m_Controller.m_states.Length == 0) return;
			AnimatorState next = m_state == null ? m_Controller.m_states[0]
				: GetBool(m_state.name) ? null : m_Controller.m_states.FirstOrDefault(s => GetBool(s.name));
			if (next == null)
			{
				foreach (StateMachineBehaviour b in Behaviours(m_state)) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
				return;
			}
			if (m_state != null)
			{
				foreach (StateMachineBehaviour b in Behaviours(m_state)) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
			}
			m_state = next;
			Play(next.name);
			foreach (StateMachineBehaviour b in Behaviours(next)) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		// Each Animator has its own instances of the controller's behaviours, as in Unity.
		private StateMachineBehaviour[] Behaviours(AnimatorState state)
		{
			m_behaviours ??= new Dictionary<AnimatorState, StateMachineBehaviour[]>();
			if (!m_behaviours.TryGetValue(state, out StateMachineBehaviour[] list))
			{
				m_behaviours[state] = list = state.behaviours.Select(t => (StateMachineBehaviour)ScriptableObject.CreateInstance(t)).ToArray();
			}
			return list;
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
			{
				crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		public bool GetBool(string name) => m_bools.TryGetValue(StringToHash(name), out bool value) && value;
		public void SetBool(string name, bool value) => m_bools[StringToHash(name)] = value;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			string shortName = stateName;
			string fullPath = stateName;
			int dot = stateName.LastIndexOf('.');
			if (dot >= 0)
			{
				shortName = stateName.Substring(dot + 1);
			}
			else
			{
				fullPath = BaseLayerName + "." + stateName;
			}
			currentStateName = shortName;
			EnterState(StringToHash(fullPath), StringToHash(shortName), normalizedTime);
		}

		// Hash 0, or the hash of the current state, restarts the current state.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (m_hasState && (stateNameHash == 0 || stateNameHash == m_fullPathHash || stateNameHash == m_shortNameHash))
			{
				EnterState(m_fullPathHash, m_shortNameHash, normalizedTime);
				return;
			}
			currentStateName = null;
			EnterState(stateNameHash, stateNameHash, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!m_hasState)
			{
				return new AnimatorStateInfo { length = StateLength };
			}
			return new AnimatorStateInfo
			{
				fullPathHash = m_fullPathHash,
				shortNameHash = m_shortNameHash,
				length = StateLength,
				normalizedTime = m_stateStartNormalizedTime + (Time.time - m_stateStartTime) * speed / StateLength
			};
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

		private void EnterState(int fullPathHash, int shortNameHash, float normalizedTime)
		{
			m_hasState = true;
			m_fullPathHash = fullPathHash;
			m_shortNameHash = shortNameHash;
			m_stateStartTime = Time.time;
			m_stateStartNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		private static uint[] CreateCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[i] = c;
			}
			return table;
		}
	}
}
