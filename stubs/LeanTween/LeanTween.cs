// Stand-in for the LeanTween tweening asset (Dented Pixel): LeanTween, LTDescr, LeanTweenType.
// Tweens run on the engine frame loop: a hidden DontDestroyOnLoad GameObject whose Update advances them by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeOutExpo,
	easeInCirc,
	easeOutCirc,
	easeOutBack,
	easeInCubic,
}

public class LeanTween : MonoBehaviour
{
	static LeanTween s_runner;
	static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	static int s_nextId;

	static LTDescr Add(GameObject target, LTDescr.Kind kind, Vector3 from, Vector3 to, float time)
	{
		if (s_runner == null)
		{
			s_tweens.Clear();
			var go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_runner = go.AddComponent<LeanTween>();
		}
		// This stub puts no limit on running tweens, unlike LeanTween, whose fixed-size pool set
		// by LeanTween.init can run out.
		var d = new LTDescr(++s_nextId, target, kind, from, to, time);
		s_tweens.Add(d);
		return d;
	}

	public static LTDescr value(float from, float to, float time) { return Add(null, LTDescr.Kind.Float, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time); }
	public static LTDescr value(GameObject gameObject, float from, float to, float time) { return Add(gameObject, LTDescr.Kind.Float, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time); }
	public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time) { return Add(gameObject, LTDescr.Kind.Vector2, from, to, time); }

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return Add(gameObject, LTDescr.Kind.Scale, Vector3.zero, to, time); }
	public static LTDescr scaleX(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.ScaleX, Vector3.zero, new Vector3(to, 0f, 0f), time); }
	public static LTDescr scaleY(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.ScaleY, Vector3.zero, new Vector3(to, 0f, 0f), time); }
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return Add(gameObject, LTDescr.Kind.MoveLocalX, Vector3.zero, new Vector3(to, 0f, 0f), time); }

	public static void cancel(GameObject gameObject)
	{
		s_tweens.RemoveAll(d => d.HasTarget && ReferenceEquals(d.Target, gameObject));
	}

	public static void cancel(int uniqueId) { cancel(uniqueId, false); }

	public static void cancel(int uniqueId, bool callOnComplete)
	{
		int i = s_tweens.FindIndex(d => d.uniqueId == uniqueId);
		if (i < 0) return;
		LTDescr d = s_tweens[i];
		s_tweens.RemoveAt(i);
		if (callOnComplete) d.Complete();
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr d in s_tweens.ToArray())
		{
			if (!s_tweens.Contains(d)) continue;
			if (d.HasTarget && d.Target == null)
			{
				s_tweens.Remove(d);
				continue;
			}
			bool done;
			try
			{
				done = d.Advance(dt);
			}
			catch (Exception e)
			{
				s_tweens.Remove(d);
				Debug.LogException(e);
				continue;
			}
			if (!done || !s_tweens.Remove(d)) continue;
			try
			{
				d.Complete();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
