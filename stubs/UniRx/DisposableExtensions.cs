// Stand-in for UniRx (neuecc): AddTo, which disposes a subscription when a GameObject is destroyed.
using System;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}
			return disposable.AddTo(gameObjectComponent.gameObject);
		}

		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			ObservableDestroyTrigger trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null)
			{
				trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
				// Here destruction is found by the dispatcher polling each Update; UniRx's trigger
				// reacts in its own OnDestroy.
				MainThreadDispatcher.WatchDestroy(trigger);
			}
			trigger.Add(disposable);
			return disposable;
		}
	}
}
