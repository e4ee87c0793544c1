// Stand-in for UniRx.Triggers and UniRx's uGUI extensions (neuecc): OnDestroy, pointer and click events as observables.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx.Triggers
{
	public sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> m_disposables = new List<IDisposable>();
		bool m_raised;

		internal void Add(IDisposable d)
		{
			if (m_raised) d.Dispose();
			else m_disposables.Add(d);
		}

		internal void Raise()
		{
			if (m_raised) return;
			m_raised = true;
			IDisposable[] items = m_disposables.ToArray();
			m_disposables.Clear();
			foreach (IDisposable d in items) d.Dispose();
		}

		void OnDestroy() { Raise(); }
	}

	internal sealed class ObservablePointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		internal readonly Subject<PointerEventData> Down = new Subject<PointerEventData>();
		internal readonly Subject<PointerEventData> Up = new Subject<PointerEventData>();
		internal readonly Subject<PointerEventData> Exit = new Subject<PointerEventData>();

		public void OnPointerDown(PointerEventData eventData) { Down.OnNext(eventData); }
		public void OnPointerUp(PointerEventData eventData) { Up.OnNext(eventData); }
		public void OnPointerExit(PointerEventData eventData) { Exit.OnNext(eventData); }

		void OnDestroy()
		{
			Down.OnCompleted();
			Up.OnCompleted();
			Exit.OnCompleted();
		}

		internal static ObservablePointerTrigger On(Component component)
		{
			ObservablePointerTrigger t = component.GetComponent<ObservablePointerTrigger>();
			return t != null ? t : component.gameObject.AddComponent<ObservablePointerTrigger>();
		}
	}

	public static class ObservableTriggerExtensions
	{
		public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
		{
			return ObservablePointerTrigger.On(component).Down;
		}

		public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component)
		{
			return ObservablePointerTrigger.On(component).Up;
		}

		public static IObservable<PointerEventData> OnPointerExitAsObservable(this UIBehaviour component)
		{
			return ObservablePointerTrigger.On(component).Exit;
		}
	}
}

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return Observable.Make<Unit>(o =>
			{
				var subscription = new BooleanDisposable();
				// The listener stays on onClick after disposal and is only muted by the flag,
				// while UniRx removes it from the event.
				button.onClick.AddListener(() =>
				{
					if (!subscription.IsDisposed) o.OnNext(Unit.Default);
				});
				return subscription;
			});
		}
	}
}
