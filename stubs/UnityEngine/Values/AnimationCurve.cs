// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe (keyed float curve, evaluated as cubic Hermite between
// keys, clamped outside).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		[SerializeField] private float m_Time;
		[SerializeField] private float m_Value;
		[SerializeField] private float m_InSlope;
		[SerializeField] private float m_OutSlope;

		public float time
		{
			get => m_Time;
			set => m_Time = value;
		}

		public float value
		{
			get => m_Value;
			set => m_Value = value;
		}

		public float inTangent
		{
			get => m_InSlope;
			set => m_InSlope = value;
		}

		public float outTangent
		{
			get => m_OutSlope;
			set => m_OutSlope = value;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Curve;

		/// <summary>
		/// Only an empty curve can be made here, and Evaluate gives 0 for it; Unity also takes a
		/// params Keyframe[] in the constructor and has keys and AddKey to fill the curve.
		/// </summary>
		public AnimationCurve()
		{
			m_Curve = new Keyframe[0];
		}

		public float Evaluate(float time)
		{
			if (m_Curve == null || m_Curve.Length == 0)
			{
				return 0f;
			}
			Keyframe first = m_Curve[0];
			Keyframe last = m_Curve[m_Curve.Length - 1];
			if (time <= first.time)
			{
				return first.value;
			}
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (m_Curve[i].time < time)
			{
				i++;
			}
			Keyframe k0 = m_Curve[i - 1];
			Keyframe k1 = m_Curve[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
