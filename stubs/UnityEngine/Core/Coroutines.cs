// Stand-in for Unity's coroutine and async-operation types; the frame loop in Host.cs resumes coroutines on them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_until;
		public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_done;
		Action<AsyncOperation> m_completed;

		public virtual bool isDone { get { return m_done; } }
		/// <summary>
		/// Jumps from 0 to 1 here, with none of the in-between progress Unity reports while an
		/// operation runs.
		/// </summary>
		public virtual float progress { get { return isDone ? 1f : 0f; } }

		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_completed += value; }
			remove { m_completed -= value; }
		}

		internal void SetDone()
		{
			m_done = true;
			m_completed?.Invoke(this);
			m_completed = null;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object[] allAssets { get; internal set; } = new Object[0];
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}
