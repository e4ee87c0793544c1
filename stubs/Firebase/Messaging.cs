// Stand-in for Firebase Cloud Messaging for Unity (Firebase.Messaging): the event-argument types the game's handlers take.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
	}
}
