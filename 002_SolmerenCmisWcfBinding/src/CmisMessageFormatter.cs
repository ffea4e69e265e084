/*
 * Client-side formatter that turns a WCF reply into a CMIS message object through the injected
 * reader. It also wraps an outgoing CMIS message in a Message whose body the injected writer
 * produces. A fault reply is thrown as a FaultException before the reader sees it. Under Mono the
 * deserialized reply is returned wrapped in a completed Task.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.XmlSerializer;

namespace Solmeren.Cmis.WcfBinding
{
	public partial class CmisMessageFormatter : IClientMessageFormatter
	{
		private readonly string _action;
		private readonly string _replyAction;
		private readonly ICmisXmlReader _cmisReader;
		private readonly ICmisXmlWriter _cmisWriter;
		private readonly bool _isBuffered;

		public CmisMessageFormatter(string action, string replyAction, ICmisXmlReader cmisReader, ICmisXmlWriter cmisWriter, bool isBuffered = true)
		{
			_action = action;
			_replyAction = replyAction;
			_cmisReader = cmisReader ?? throw new ArgumentNullException(nameof(cmisReader));
			_cmisWriter = cmisWriter ?? throw new ArgumentNullException(nameof(cmisWriter));
			_isBuffered = isBuffered;
		}

		protected ICmisXmlWriter CmisWriter
		{
			get { return _cmisWriter; }
		}

		protected ICmisXmlReader CmisReader
		{
			get { return _cmisReader; }
		}

		public object DeserializeReply(Message message, object[] parameters)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			IMessage body = CreateMessage(message);

			// Mono's WCF runs Task operations synchronously and expects the Task itself back.
			if (Type.GetType("Mono.Runtime") != null)
			{
				// Task.FromResult is found by reflection and closed over the runtime type of body,
				// so a reply of type X comes back as a completed Task<X>.
				return typeof(System.Threading.Tasks.Task).GetMethod("FromResult").MakeGenericMethod(body.GetType()).Invoke(null, new object[] { body });
			}

			return body;
		}

		protected virtual IMessage CreateMessage(Message message)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			if (message.IsFault)
			{
				// The whole fault is buffered, with int.MaxValue as the size limit, and rethrown
				// with the reply's action if any, so a fault never reaches the CMIS reader.
				MessageFault fault = MessageFault.CreateFault(message, int.MaxValue);

				throw FaultException.CreateFault(fault, message.Headers?.Action);
			}

			using (XmlDictionaryReader bodyReader = message.GetReaderAtBodyContents())
			{
				IMessage body = _cmisReader.ReadMessage(bodyReader);
				bodyReader.MoveToContent();

				return body;
			}
		}

		protected virtual Message CreateMessage(IMessage body, MessageVersion messageVersion, bool isRequest)
		{
			if (body == null)
			{
				throw new ArgumentNullException(nameof(body));
			}

			if (messageVersion == null)
			{
				throw new ArgumentNullException(nameof(messageVersion));
			}

			// Requests use the operation action and replies use the reply action; either may be
			// null when the formatter was built with null actions.
			var action = !isRequest ? _replyAction : _action;

			return Message.CreateMessage(messageVersion, action, new CmisServiceBodyWriter(body, _cmisWriter));
		}

		private class CmisServiceBodyWriter : BodyWriter
		{
			private readonly IMessage message;
			private readonly ICmisXmlWriter serializer;

			public CmisServiceBodyWriter(IMessage message, ICmisXmlWriter serializer)
				: base(isBuffered: true)
			{
				this.message = message;
				this.serializer = serializer;
			}

			/// <summary>
			/// A null message writes an empty body instead of throwing.
			/// </summary>
			protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
			{
				if (this.message != null)
				{
					this.serializer.WriteMessage(writer, this.message);
				}
			}
		}
	}
}
