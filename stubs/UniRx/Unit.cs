// Stand-in for UniRx (neuecc): Unit, FrameCountType and UniRx's own CancellationToken.
using System;

namespace UniRx
{
	[Serializable]
	public struct Unit : IEquatable<Unit>
	{
		public static Unit Default { get { return default; } }

		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
	}

	public enum FrameCountType
	{
		/// <summary>
		/// Only Update exists here; UniRx also has FixedUpdate and EndOfFrame.
		/// </summary>
		Update,
	}

	public struct CancellationToken
	{
		readonly BooleanDisposable m_source;

		internal CancellationToken(BooleanDisposable source) { m_source = source; }

		public bool IsCancellationRequested { get { return m_source != null && m_source.IsDisposed; } }
	}
}
