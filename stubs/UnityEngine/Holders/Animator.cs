// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo, AnimatorClipInfo, AnimationClip and
// StateMachineBehaviour (parameter and current-state holder; runs no state machine).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; internal set; }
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

		private bool m_hasState;
		private int m_fullPathHash;
		private int m_shortNameHash;
		private float m_stateStartTime;
		private float m_stateStartNormalizedTime;

		public float speed { get; set; } = 1f;

		internal string currentStateName { get; private set; }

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
