// Stand-in for Firebase (app, analytics, cloud messaging): dependencies are always available, analytics keeps
// the user properties, and messaging raises its events when the host delivers a token or a message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available
	}

	public static class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static Dictionary<string, string> userProperties = new Dictionary<string, string>();

		public static void SetUserProperty(string name, string property) => userProperties[name] = property;
	}
}

namespace Firebase.Messaging
{
	public class FirebaseMessage
	{
		public IDictionary<string, string> Data;
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token;
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message;
	}

	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		// The service delivers; handlers of objects that a finished scene destroyed are not called.
		public static void Deliver(string token) => Raise(TokenReceived, new TokenReceivedEventArgs { Token = token });

		public static void Deliver(IDictionary<string, string> data) => Raise(MessageReceived, new MessageReceivedEventArgs { Message = new FirebaseMessage { Data = data } });

		private static void Raise<T>(EventHandler<T> handlers, T args)
		{
			foreach (EventHandler<T> handler in handlers?.GetInvocationList().Cast<EventHandler<T>>() ?? Enumerable.Empty<EventHandler<T>>())
			{
				if (!(handler.Target is UnityEngine.Object owner) || owner)
				{
					handler(null, args);
				}
			}
		}
	}
}
