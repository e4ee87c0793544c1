// Stand-in for UniRx's MainThreadDispatcher (neuecc): a hidden DontDestroyOnLoad MonoBehaviour that runs posted actions,
// per-frame work of the operators and the coroutines of Observable.FromCoroutine on the engine frame loop.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		sealed class FrameWork
		{
			public Func<bool> Tick;
			public int StartFrame;
			public bool Stopped;
		}

		static MainThreadDispatcher s_instance;
		static readonly ConcurrentQueue<KeyValuePair<Action<object>, object>> s_posted = new ConcurrentQueue<KeyValuePair<Action<object>, object>>();
		static readonly List<FrameWork> s_work = new List<FrameWork>();
		static readonly List<ObservableDestroyTrigger> s_destroyTriggers = new List<ObservableDestroyTrigger>();

		// Posts come from any thread; a dispatcher is made on the main loop at the start of the next frame when none exists.
		static MainThreadDispatcher()
		{
			Host.frameStart += () =>
			{
				if (!s_posted.IsEmpty && s_instance == null) EnsureInstance();
			};
		}

		// May be called from any thread: the action runs on the main loop at the dispatcher's next Update.
		public static void Post(Action<object> action, object state)
		{
			s_posted.Enqueue(new KeyValuePair<Action<object>, object>(action, state));
		}

		internal static MainThreadDispatcher EnsureInstance()
		{
			if (s_instance == null)
			{
				s_work.Clear();
				s_destroyTriggers.Clear();
				var go = new GameObject("MainThreadDispatcher");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<MainThreadDispatcher>();
			}
			return s_instance;
		}

		internal static void StartEngineCoroutine(IEnumerator routine)
		{
			EnsureInstance().StartCoroutine(routine);
		}

		// Calls tick once per frame from the next frame on, until it returns false or the result is disposed.
		internal static IDisposable EveryFrame(Func<bool> tick)
		{
			EnsureInstance();
			var w = new FrameWork { Tick = tick, StartFrame = Time.frameCount };
			s_work.Add(w);
			return new BooleanDisposable(() => w.Stopped = true);
		}

		// Calls action once the given scaled seconds have passed, counted from the next frame.
		internal static IDisposable After(double seconds, Action action)
		{
			double elapsed = 0;
			return EveryFrame(() =>
			{
				elapsed += Time.deltaTime;
				if (elapsed < seconds) return true;
				action();
				return false;
			});
		}

		internal static void WatchDestroy(ObservableDestroyTrigger trigger)
		{
			EnsureInstance();
			s_destroyTriggers.Add(trigger);
		}

		void Update()
		{
			while (s_posted.TryDequeue(out KeyValuePair<Action<object>, object> item))
			{
				try
				{
					item.Key(item.Value);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			foreach (ObservableDestroyTrigger t in s_destroyTriggers.ToArray())
			{
				if (t != null) continue;
				s_destroyTriggers.Remove(t);
				t.Raise();
			}

			int frame = Time.frameCount;
			foreach (FrameWork w in s_work.ToArray())
			{
				if (w.Stopped)
				{
					s_work.Remove(w);
					continue;
				}
				if (w.StartFrame >= frame) continue;
				bool keep;
				try
				{
					keep = w.Tick();
				}
				catch (Exception e)
				{
					keep = false;
					Debug.LogException(e);
				}
				if (!keep)
				{
					w.Stopped = true;
					s_work.Remove(w);
				}
			}
		}
	}
}
