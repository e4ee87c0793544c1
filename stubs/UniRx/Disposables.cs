// Stand-in for UniRx (neuecc): the small disposables the operators use internally.
using System;
using System.Collections.Generic;

namespace UniRx
{
	internal sealed class BooleanDisposable : IDisposable
	{
		Action m_onDispose;

		public BooleanDisposable(Action onDispose = null) { m_onDispose = onDispose; }

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			Action a = m_onDispose;
			m_onDispose = null;
			a?.Invoke();
		}
	}

	// Holds one disposable at a time; one set after Dispose is disposed at once.
	internal sealed class SerialDisposable : IDisposable
	{
		IDisposable m_current;
		bool m_disposed;

		public IDisposable Disposable
		{
			set
			{
				if (m_disposed)
				{
					value?.Dispose();
					return;
				}
				IDisposable old = m_current;
				m_current = value;
				old?.Dispose();
			}
		}

		public void Dispose()
		{
			if (m_disposed) return;
			m_disposed = true;
			IDisposable d = m_current;
			m_current = null;
			d?.Dispose();
		}
	}

	internal sealed class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> m_items = new List<IDisposable>();
		bool m_disposed;

		public void Add(IDisposable item)
		{
			// A null item is ignored here, whereas UniRx's CompositeDisposable throws
			// ArgumentNullException.
			if (item == null) return;
			if (m_disposed) item.Dispose();
			else m_items.Add(item);
		}

		/// <summary>
		/// Here the item is only taken off the list and not disposed, unlike UniRx's Remove.
		/// </summary>
		public void Remove(IDisposable item) { m_items.Remove(item); }

		public void Dispose()
		{
			if (m_disposed) return;
			m_disposed = true;
			IDisposable[] items = m_items.ToArray();
			m_items.Clear();
			foreach (IDisposable d in items) d.Dispose();
		}
	}
}
