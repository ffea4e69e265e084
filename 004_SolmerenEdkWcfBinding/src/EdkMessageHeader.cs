/*
 * Writes the inner message of a streamed message as a SOAP header in the CMIS message namespace,
 * using the supplied CMIS writer. The header's element name depends on the inner message type, so
 * only three message kinds can be sent this way.
 */
using System;
using System.ServiceModel.Channels;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.XmlSerializer;
using Solmeren.Edk.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.WcfBinding
{
    internal sealed class EdkMessageHeader : MessageHeader
    {
        private readonly ICmisXmlWriter serializer;
        private readonly IStreamedMessage data;

        public EdkMessageHeader(IStreamedMessage data, ICmisXmlWriter serializer)
        {
            this.serializer = serializer ?? throw new ArgumentNullException("serializer");
            this.data = data ?? throw new ArgumentNullException("data");
        }

        public override string Name
        {
            get
            {
                // Create-document and set-content-stream requests and get-content-stream responses
                // each map to their element name. Any other inner type throws
                // InvalidOperationException when Name is read.
                if (data.InnerMessage is CreateDocumentRequest)
                {
                    return CmisConstants.Elements.CreateDocument;
                }
                if (data.InnerMessage is GetContentStreamResponse)
                {
                    return CmisConstants.Elements.GetContentStreamResponse;
                }
                if (data.InnerMessage is SetContentStreamRequest)
                {
                    return CmisConstants.Elements.SetContentStream;
                }

                throw new InvalidOperationException();
            }
        }

        public override string Namespace
        {
            get { return CmisConstants.CmisMessageNamespace; }
        }

        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            serializer.WriteMessage(writer, data.InnerMessage);
        }
    }
}
