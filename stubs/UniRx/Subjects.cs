// Stand-in for UniRx (neuecc): Subject<T>, BehaviorSubject<T> and the anonymous observable/observer the operators build on.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> m_subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { m_subscribe = subscribe; }

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return m_subscribe(observer) ?? new BooleanDisposable();
		}
	}

	// Stops after the first OnError/OnCompleted; an OnError without a handler is rethrown, as UniRx does.
	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> m_onNext;
		readonly Action<Exception> m_onError;
		readonly Action m_onCompleted;
		bool m_stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null)
		{
			m_onNext = onNext;
			m_onError = onError;
			m_onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			if (!m_stopped) m_onNext?.Invoke(value);
		}

		public void OnError(Exception error)
		{
			if (m_stopped) return;
			m_stopped = true;
			if (m_onError != null) m_onError(error);
			else ExceptionDispatchInfo.Capture(error).Throw();
		}

		public void OnCompleted()
		{
			if (m_stopped) return;
			m_stopped = true;
			m_onCompleted?.Invoke();
		}
	}

	public class Subject<T> : IObservable<T>, IObserver<T>
	{
		readonly List<IObserver<T>> m_observers = new List<IObserver<T>>();
		bool m_stopped;
		Exception m_error;

		protected bool IsStopped { get { return m_stopped; } }

		public virtual void OnNext(T value)
		{
			if (m_stopped) return;
			foreach (IObserver<T> o in m_observers.ToArray()) o.OnNext(value);
		}

		/// <summary>
		/// A null error is accepted here, so later subscribers get OnCompleted; UniRx's Subject
		/// throws ArgumentNullException instead.
		/// </summary>
		public void OnError(Exception error)
		{
			if (m_stopped) return;
			m_stopped = true;
			m_error = error;
			IObserver<T>[] observers = m_observers.ToArray();
			m_observers.Clear();
			foreach (IObserver<T> o in observers) o.OnError(error);
		}

		public void OnCompleted()
		{
			if (m_stopped) return;
			m_stopped = true;
			IObserver<T>[] observers = m_observers.ToArray();
			m_observers.Clear();
			foreach (IObserver<T> o in observers) o.OnCompleted();
		}

		/// <summary>
		/// A null observer is stored here without a check; UniRx's Subject throws
		/// ArgumentNullException.
		/// </summary>
		public virtual IDisposable Subscribe(IObserver<T> observer)
		{
			if (m_stopped)
			{
				if (m_error != null) observer.OnError(m_error);
				else observer.OnCompleted();
				return new BooleanDisposable();
			}
			m_observers.Add(observer);
			return new BooleanDisposable(() => m_observers.Remove(observer));
		}
	}

	public class BehaviorSubject<T> : Subject<T>
	{
		T m_value;

		public BehaviorSubject(T defaultValue) { m_value = defaultValue; }

		public override void OnNext(T value)
		{
			if (IsStopped) return;
			m_value = value;
			base.OnNext(value);
		}

		public override IDisposable Subscribe(IObserver<T> observer)
		{
			if (IsStopped) return base.Subscribe(observer);
			observer.OnNext(m_value);
			return base.Subscribe(observer);
		}
	}
}
