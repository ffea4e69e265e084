/*
 * Extends the CMIS formatter for streamed content. On send, a streamed message gets an extra SOAP
 * header holding its inner message as written by CmisWriter. On receive, the first header
 * CmisReader recognises becomes the inner message, and an optional content element in the body
 * becomes an EdkContentStream. Both are then wrapped in a concrete streamed request or response
 * type found by reflection. With no recognised header, the base formatter handles the message.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Channels;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Cmis.XmlSerializer;
using Solmeren.Edk.Abstractions.Bindings.Messaging;
using Solmeren.Edk.XmlSerializer;

namespace Solmeren.Edk.WcfBinding
{
    internal sealed class EdkMessageFormatter : CmisMessageFormatter
    {
        public EdkMessageFormatter(string action, string replyAction, ICmisXmlReader cmisReader, ICmisXmlWriter cmisWriter, bool isBuffered = true)
            : base(action, replyAction, cmisReader, cmisWriter, isBuffered)
        {
        }

        protected override Message CreateMessage(IMessage body, MessageVersion messageVersion, bool isRequest)
        {
            var httpMessage = base.CreateMessage(body, messageVersion, isRequest);

            var streamedMessage = body as IStreamedMessage;
            if (streamedMessage != null)
            {
                httpMessage.Headers.Add(new EdkMessageHeader(streamedMessage, CmisWriter));
            }

            return httpMessage;
        }

        protected override IMessage CreateMessage(Message message)
        {
            IMessage messageBase = null;
            var messageHeaders = message.Headers;
            // Headers are scanned in order and the loop stops at the first readable one, so any
            // later matching headers are ignored.
            for (var i = 0; i < messageHeaders.Count; i++)
            {
                using (var headerReader = messageHeaders.GetReaderAtHeader(i))
                {
                    if (CmisReader.CanRead(headerReader))
                    {
                        messageBase = CmisReader.ReadMessage(headerReader);
                        break;
                    }
                }
            }

            if (messageBase != null)
            {
                Stream stream = null;

                var xmlReader = message.GetReaderAtBodyContents();
                // Content is optional: if the body does not start with the content element, the
                // stream stays null and the message is still wrapped.
                if (xmlReader.IsStartElement(Solmeren.Edk.XmlSerializer.EdkConstants.Elements.Content, CmisConstants.CmisMessageNamespace))
                {
                    stream = new EdkContentStream(xmlReader);
                }
                xmlReader.MoveToContent();

                return this.CreateStreamedMessage(messageBase, stream);
            }

            return base.CreateMessage(message);
        }

        private IMessage CreateStreamedMessage(IMessage messageBase, Stream stream)
        {
            Type streamedMessageType;
            if (messageBase is IRequestMessage)
            {
                streamedMessageType = typeof(StreamedRequestMessage<>);
            }
            else
            {
                streamedMessageType = typeof(StreamedResponseMessage<>);
            }

            var genericStreamedMessage = streamedMessageType.MakeGenericType(messageBase.GetType());
            // For a request whose inner type is X, this picks the first non-generic class in that
            // assembly deriving from StreamedRequestMessage<X>. If there is none,
            // InvalidOperationException is thrown. The chosen class needs a constructor taking the
            // inner message and the stream.
            var messageType = genericStreamedMessage.Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(genericStreamedMessage) && t.IsGenericType == false);
            if (messageType == null)
            {
                throw new InvalidOperationException();
            }

            return (IMessage)Activator.CreateInstance(messageType, messageBase, stream);
        }
    }
}
