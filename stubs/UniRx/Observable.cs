// Stand-in for UniRx (neuecc): the Observable factories and operators the game calls, over System.IObservable<T>.
// Time and frame based forms run on the engine frame loop through MainThreadDispatcher.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		internal static IObservable<T> Make<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		// ---- factories ----

		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Make<long>(o => MainThreadDispatcher.After(dueTime.TotalSeconds, () =>
			{
				o.OnNext(0L);
				o.OnCompleted();
			}));
		}

		public static IObservable<long> Interval(TimeSpan period)
		{
			return Make<long>(o =>
			{
				double seconds = period.TotalSeconds;
				double elapsed = 0;
				long count = 0;
				return MainThreadDispatcher.EveryFrame(() =>
				{
					elapsed += Time.deltaTime;
					if (elapsed < seconds) return true;
					elapsed = seconds > 0 ? elapsed - seconds : 0;
					o.OnNext(count++);
					return true;
				});
			});
		}

		public static IObservable<Unit> NextFrame()
		{
			return Make<Unit>(o => MainThreadDispatcher.EveryFrame(() =>
			{
				o.OnNext(Unit.Default);
				o.OnCompleted();
				return false;
			}));
		}

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
		{
			return FromCoroutine(_ => coroutine());
		}

		public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine)
		{
			return Make<Unit>(o => StartCoroutine(token => coroutine(token), o, false));
		}

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
		{
			return Make<T>(o =>
			{
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.StartEngineCoroutine(Run(coroutine(o, new CancellationToken(cancel)), cancel, o.OnError, null, null));
				return cancel;
			});
		}

		// Micro coroutines of the game only yield null, so they run as engine coroutines too.
		public static IObservable<Unit> FromMicroCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false, FrameCountType frameCountType = FrameCountType.Update)
		{
			// frameCountType is ignored here and every body runs as an engine coroutine, while
			// UniRx uses it to pick the loop the micro coroutine runs on.
			return Make<Unit>(o => StartCoroutine(_ => coroutine(), o, publishEveryYield));
		}

		static IDisposable StartCoroutine(Func<CancellationToken, IEnumerator> coroutine, IObserver<Unit> o, bool publishEveryYield)
		{
			var cancel = new BooleanDisposable();
			IEnumerator body = coroutine(new CancellationToken(cancel));
			Action onYield = publishEveryYield ? () => o.OnNext(Unit.Default) : (Action)null;
			MainThreadDispatcher.StartEngineCoroutine(Run(body, cancel, o.OnError, onYield, () =>
			{
				o.OnNext(Unit.Default);
				o.OnCompleted();
			}));
			return cancel;
		}

		// Steps the game's coroutine one yield at a time so a dispose stops it between steps;
		// the engine handles what each step yields (null, WaitForSeconds, nested IEnumerator ...).
		static IEnumerator Run(IEnumerator body, BooleanDisposable cancel, Action<Exception> onError, Action onYield, Action onDone)
		{
			while (!cancel.IsDisposed)
			{
				bool moved;
				Exception error = null;
				try
				{
					moved = body.MoveNext();
				}
				catch (Exception e)
				{
					moved = false;
					error = e;
				}
				if (cancel.IsDisposed) yield break;
				if (error != null)
				{
					onError(error);
					yield break;
				}
				if (!moved)
				{
					onDone?.Invoke();
					yield break;
				}
				onYield?.Invoke();
				yield return body.Current;
			}
		}

		// ---- operators ----

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Make<T>(o => source.Subscribe(new AnonymousObserver<T>(x =>
			{
				if (predicate(x)) o.OnNext(x);
			}, o.OnError, o.OnCompleted)));
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return Make<TR>(o => source.Subscribe(new AnonymousObserver<T>(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted)));
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			return Make<T>(o =>
			{
				var upstream = new SerialDisposable();
				// A negative count completes at once here, where UniRx's Take throws
				// ArgumentOutOfRangeException.
				if (count <= 0)
				{
					o.OnCompleted();
					return upstream;
				}
				int left = count;
				upstream.Disposable = source.Subscribe(new AnonymousObserver<T>(x =>
				{
					if (left <= 0) return;
					left--;
					o.OnNext(x);
					if (left > 0) return;
					o.OnCompleted();
					upstream.Dispose();
				}, o.OnError, o.OnCompleted));
				return upstream;
			});
		}

		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return source.First(_ => true);
		}

		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Make<T>(o =>
			{
				var upstream = new SerialDisposable();
				bool done = false;
				upstream.Disposable = source.Subscribe(new AnonymousObserver<T>(x =>
				{
					if (done || !predicate(x)) return;
					done = true;
					o.OnNext(x);
					o.OnCompleted();
					upstream.Dispose();
				}, o.OnError, () =>
				{
					if (!done) o.OnError(new InvalidOperationException("sequence is empty"));
				}));
				return upstream;
			});
		}

		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Make<T>(o =>
			{
				var all = new CompositeDisposable();
				double seconds = dueTime.TotalSeconds;
				all.Add(source.Subscribe(new AnonymousObserver<T>(
					x => all.Add(MainThreadDispatcher.After(seconds, () => o.OnNext(x))),
					o.OnError,
					() => all.Add(MainThreadDispatcher.After(seconds, o.OnCompleted)))));
				return all;
			});
		}

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
		{
			return source.SelectMany(_ => other);
		}

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
		{
			return Make<TR>(o =>
			{
				var all = new CompositeDisposable();
				int active = 1;
				bool stopped = false;
				Action done = () =>
				{
					if (--active == 0 && !stopped)
					{
						stopped = true;
						o.OnCompleted();
					}
				};
				Action<Exception> fail = e =>
				{
					if (stopped) return;
					stopped = true;
					o.OnError(e);
					all.Dispose();
				};
				all.Add(source.Subscribe(new AnonymousObserver<T>(x =>
				{
					if (stopped) return;
					active++;
					var inner = new SerialDisposable();
					all.Add(inner);
					inner.Disposable = selector(x).Subscribe(new AnonymousObserver<TR>(y =>
					{
						if (!stopped) o.OnNext(y);
					}, fail, () =>
					{
						all.Remove(inner);
						done();
					}));
				}, fail, done)));
				return all;
			});
		}

		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Make<T>(o =>
			{
				var all = new CompositeDisposable();
				bool stopped = false;
				all.Add(other.Subscribe(new AnonymousObserver<TOther>(_ =>
				{
					if (stopped) return;
					stopped = true;
					o.OnCompleted();
					all.Dispose();
				}, e =>
				{
					if (stopped) return;
					stopped = true;
					o.OnError(e);
					all.Dispose();
				}, () => { })));
				if (stopped) return all;
				all.Add(source.Subscribe(new AnonymousObserver<T>(x =>
				{
					if (!stopped) o.OnNext(x);
				}, e =>
				{
					if (stopped) return;
					stopped = true;
					o.OnError(e);
					all.Dispose();
				}, () =>
				{
					if (stopped) return;
					stopped = true;
					o.OnCompleted();
					all.Dispose();
				})));
				return all;
			});
		}

		// Passes a value, then drops values until frameCount frames have passed.
		public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount)
		{
			return Make<T>(o =>
			{
				int openFrame = int.MinValue;
				return source.Subscribe(new AnonymousObserver<T>(x =>
				{
					int now = Time.frameCount;
					if (now < openFrame) return;
					openFrame = now + frameCount;
					o.OnNext(x);
				}, o.OnError, o.OnCompleted));
			});
		}

		// Subscribes again each time the source completes, until the GameObject is destroyed.
		public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
		{
			return Make<T>(o =>
			{
				var current = new SerialDisposable();
				var all = new CompositeDisposable();
				all.Add(current);
				bool stopped = false;
				bool subscribing = false;
				bool again = false;
				Action stop = () =>
				{
					if (stopped) return;
					stopped = true;
					o.OnCompleted();
					all.Dispose();
				};
				Action subscribe = null;
				subscribe = () =>
				{
					if (stopped) return;
					if (target == null)
					{
						stop();
						return;
					}
					subscribing = true;
					again = false;
					current.Disposable = source.Subscribe(new AnonymousObserver<T>(x =>
					{
						if (!stopped) o.OnNext(x);
					}, e =>
					{
						if (stopped) return;
						stopped = true;
						o.OnError(e);
						all.Dispose();
					}, () =>
					{
						if (subscribing) again = true;
						else subscribe();
					}));
					subscribing = false;
					if (again) all.Add(MainThreadDispatcher.EveryFrame(() =>
					{
						subscribe();
						return false;
					}));
				};
				if (target != null) DisposableExtensions.AddTo(new BooleanDisposable(stop), target);
				subscribe();
				return all;
			});
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(new AnonymousObserver<T>(null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext));
		}
	}

	public static class ObserveExtensions
	{
		// Publishes the current value at once, then every change seen once a frame; completes when a Unity source is destroyed.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
			where TSource : class
		{
			return Observable.Make<TProperty>(o =>
			{
				var unityObject = source as UnityEngine.Object;
				bool isUnity = (object)unityObject != null;
				if (source == null || (isUnity && unityObject == null))
				{
					o.OnCompleted();
					return null;
				}
				var comparer = System.Collections.Generic.EqualityComparer<TProperty>.Default;
				TProperty last = propertySelector(source);
				o.OnNext(last);
				// A source that is not a Unity object is held strongly and never completes here,
				// while UniRx holds it through a weak reference and completes once it is
				// collected.
				return MainThreadDispatcher.EveryFrame(() =>
				{
					if (isUnity && unityObject == null)
					{
						o.OnCompleted();
						return false;
					}
					TProperty value = propertySelector(source);
					if (comparer.Equals(value, last)) return true;
					last = value;
					o.OnNext(value);
					return true;
				});
			});
		}
	}
}
