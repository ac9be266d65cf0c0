namespace Welderix.Util
{
	/// <summary>
	/// Base of every message sent through the MessageRouter. The header names the sender, when
	/// the sender wants to be known.
	/// </summary>
	public class Message
	{
		#region Header
		public class Header
		{
			public object Sender;

			public Header(object sender)
			{
				Sender = sender;
			}
		}
		#endregion

		#region Members
		public Header MessageHeader;
		#endregion

		#region Constructors
		public Message()
		{
		}

		public Message(Header header)
		{
			MessageHeader = header;
		}
		#endregion
	}
}
