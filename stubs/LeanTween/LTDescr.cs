// Stand-in for LeanTween's LTDescr: one running tween with its settings, callbacks and state.
using System;
using UnityEngine;

public class LTDescr
{
	internal enum Kind { Float, Vector2, Scale, ScaleX, ScaleY, MoveLocalX }

	readonly Kind m_kind;
	readonly float m_time;
	Vector3 m_from;
	Vector3 m_to;
	float m_delay;
	LeanTweenType m_ease = LeanTweenType.linear;
	bool m_started;
	bool m_loopForever;
	int m_pingPongLegs;
	bool m_reversed;
	Action m_onStart;
	Action<float> m_onUpdateFloat;
	Action<Vector2> m_onUpdateVector2;
	Action m_onComplete;
	Action<object> m_onCompleteParam;

	internal LTDescr(int id, GameObject target, Kind kind, Vector3 from, Vector3 to, float time)
	{
		uniqueId = id;
		Target = target;
		HasTarget = (object)target != null;
		m_kind = kind;
		m_from = from;
		m_to = to;
		m_time = time;
	}

	internal GameObject Target { get; }
	internal bool HasTarget { get; }

	public int uniqueId { get; }
	public float passed { get; set; }
	public float speed { get; set; } = 1f;

	public LTDescr setDelay(float delay) { m_delay = delay; return this; }
	public LTDescr setEase(LeanTweenType ease) { m_ease = ease; return this; }
	public LTDescr setEaseOutCirc() { return setEase(LeanTweenType.easeOutCirc); }
	public LTDescr setEaseInCirc() { return setEase(LeanTweenType.easeInCirc); }
	public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
	public LTDescr setEaseInCubic() { return setEase(LeanTweenType.easeInCubic); }

	// Any loop type repeats the tween from its start until it is cancelled.
	public LTDescr setLoopType(LeanTweenType loopType) { m_loopForever = true; return this; }

	// Runs there and back the given number of times, then completes.
	public LTDescr setLoopPingPong(int loops) { m_pingPongLegs = Math.Max(1, loops) * 2; return this; }

	public LTDescr setOnStart(Action onStart) { m_onStart = onStart; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { m_onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector2> onUpdate) { m_onUpdateVector2 = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { m_onCompleteParam = onComplete; return this; }

	// Returns true once the tween has reached its end.
	internal bool Advance(float deltaTime)
	{
		float dt = deltaTime * speed;
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f) return false;
			dt = -m_delay;
			m_delay = 0f;
		}
		if (!m_started)
		{
			m_started = true;
			m_from = StartValue();
			m_onStart?.Invoke();
		}
		passed += dt;
		bool legDone = m_time <= 0f || passed >= m_time;
		float t = legDone ? 1f : passed / m_time;
		Vector3 a = m_reversed ? m_to : m_from;
		Vector3 b = m_reversed ? m_from : m_to;
		Apply(a + (b - a) * Ease(m_ease, t));
		if (!legDone) return false;
		if (m_pingPongLegs > 0)
		{
			m_pingPongLegs--;
			if (m_pingPongLegs == 0) return true;
			m_reversed = !m_reversed;
			passed = 0f;
			return false;
		}
		if (m_loopForever)
		{
			passed = 0f;
			return false;
		}
		return true;
	}

	internal void Complete()
	{
		m_onComplete?.Invoke();
		// Always passes null in this stub, whereas LeanTween passes the value given by
		// setOnCompleteParam.
		m_onCompleteParam?.Invoke(null);
	}

	Vector3 StartValue()
	{
		if (!HasTarget || Target == null) return m_from;
		Transform tr = Target.transform;
		switch (m_kind)
		{
			case Kind.Scale: return tr.localScale;
			case Kind.ScaleX: return new Vector3(tr.localScale.x, 0f, 0f);
			case Kind.ScaleY: return new Vector3(tr.localScale.y, 0f, 0f);
			case Kind.MoveLocalX: return new Vector3(tr.localPosition.x, 0f, 0f);
			default: return m_from;
		}
	}

	void Apply(Vector3 v)
	{
		Transform tr = HasTarget && Target != null ? Target.transform : null;
		switch (m_kind)
		{
			case Kind.Float:
				m_onUpdateFloat?.Invoke(v.x);
				break;
			case Kind.Vector2:
				m_onUpdateVector2?.Invoke(new Vector2(v.x, v.y));
				break;
			case Kind.Scale:
				if (tr != null) tr.localScale = v;
				break;
			case Kind.ScaleX:
				if (tr != null) tr.localScale = new Vector3(v.x, tr.localScale.y, tr.localScale.z);
				break;
			case Kind.ScaleY:
				if (tr != null) tr.localScale = new Vector3(tr.localScale.x, v.x, tr.localScale.z);
				break;
			case Kind.MoveLocalX:
				if (tr != null) tr.localPosition = new Vector3(v.x, tr.localPosition.y, tr.localPosition.z);
				break;
		}
	}

	static float Ease(LeanTweenType ease, float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutExpo:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			case LeanTweenType.easeInCirc:
				return 1f - (float)Math.Sqrt(Math.Max(0.0, 1.0 - t * t));
			case LeanTweenType.easeOutCirc:
				return (float)Math.Sqrt(Math.Max(0.0, 1.0 - (t - 1.0) * (t - 1.0)));
			case LeanTweenType.easeOutBack:
				const float s = 1.70158f;
				float u = t - 1f;
				return 1f + (s + 1f) * u * u * u + s * u * u;
			case LeanTweenType.easeInCubic:
				return t * t * t;
			default:
				return t;
		}
	}
}
