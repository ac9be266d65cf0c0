using System;
using System.Collections.Generic;

namespace Welderix.Util
{
	/// <summary>
	/// Delivers messages synchronously to every handler registered for the message's exact
	/// runtime type, in the order the handlers were registered.
	/// </summary>
	public class MessageRouter
	{
		#region Handler
		/// <summary>
		/// A group of registrations owned by one listener; RemoveAll takes them all off the router.
		/// </summary>
		public class Handler
		{
			private List<KeyValuePair<Type, Action<Message>>> _registered = new List<KeyValuePair<Type, Action<Message>>>();

			public void AddHandler<T>(Action<T> handler) where T : Message
			{
				Action<Message> call = delegate(Message msg) { handler((T)msg); };
				MessageRouter.Instance.Register(typeof(T), call);
				_registered.Add(new KeyValuePair<Type, Action<Message>>(typeof(T), call));
			}

			public void RemoveAll()
			{
				for (int i = 0; i < _registered.Count; ++i)
				{
					MessageRouter.Instance.Unregister(_registered[i].Key, _registered[i].Value);
				}
				_registered.Clear();
			}
		}
		#endregion

		#region Singleton
		private static MessageRouter _instance = new MessageRouter();
		public static MessageRouter Instance { get { return _instance; } }
		#endregion

		#region Members
		private Dictionary<Type, List<Action<Message>>> _handlers = new Dictionary<Type, List<Action<Message>>>();
		#endregion

		#region Methods
		public void SendMessage(Message message)
		{
			List<Action<Message>> list;
			if (!_handlers.TryGetValue(message.GetType(), out list))
			{
				return;
			}

			// A copy, so handlers added or removed during delivery do not disturb this pass.
			Action<Message>[] copy = list.ToArray();
			for (int i = 0; i < copy.Length; ++i)
			{
				copy[i](message);
			}
		}

		private void Register(Type type, Action<Message> handler)
		{
			List<Action<Message>> list;
			if (!_handlers.TryGetValue(type, out list))
			{
				list = new List<Action<Message>>();
				_handlers.Add(type, list);
			}
			list.Add(handler);
		}

		private void Unregister(Type type, Action<Message> handler)
		{
			_handlers[type].Remove(handler);
		}
		#endregion
	}
}
