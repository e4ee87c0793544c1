// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime and Inspector-wired listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public abstract class UnityEventBase
	{
		private readonly List<Delegate> m_Calls = new List<Delegate>();

		// The calls a scene or prefab file wired in the Inspector: a public method of an object, with its one argument.
		// They run before the runtime listeners and stay when those are removed.
		internal List<(Object target, string method, object arg)> m_PersistentCalls = new List<(Object, string, object)>();

		protected void InvokePersistent()
		{
			foreach (var (target, method, arg) in m_PersistentCalls.ToArray())
			{
				// The method is the first public one with that name and parameter count, with no
				// match on the argument type as in Unity, and a null arg always means no
				// parameters.
				MethodInfo m = target ? target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1)) : null;
				try
				{
					m?.Invoke(target, arg == null ? null : new[] { arg });
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		protected void AddCall(Delegate call)
		{
			m_Calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			m_Calls.Remove(call);
		}

		protected Delegate[] GetCalls()
		{
			return m_Calls.ToArray();
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			InvokePersistent();
			foreach (var call in GetCalls())
			{
				((UnityAction)call)?.Invoke();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void Invoke(T0 arg0)
		{
			// Persistent calls get only their stored argument, never arg0, while Unity's dynamic
			// persistent calls receive it.
			InvokePersistent();
			foreach (var call in GetCalls())
			{
				((UnityAction<T0>)call)?.Invoke(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			AddCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			InvokePersistent();
			foreach (var call in GetCalls())
			{
				((UnityAction<T0, T1, T2>)call)?.Invoke(arg0, arg1, arg2);
			}
		}
	}
}
