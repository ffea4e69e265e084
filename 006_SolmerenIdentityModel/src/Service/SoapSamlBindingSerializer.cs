using System;
using System.Diagnostics.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Diagnostic;
using Solmeren.IdentityModel.Protocols;
using System.Security.Cryptography.X509Certificates;
using Solmeren.IdentityModel.Protocols.Saml11;
using Solmeren.IdentityModel.Configuration;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Provides methods for serializing SAML1.1 messages into SOAP messages and for reading SAML1.1 messages out of
    /// SOAP messages.
    /// </summary>
    /// <remarks>
    /// This class uses the <see cref="SamlProtocolSerializer"/> to serialize and de-serialize messages.
    /// </remarks>
    internal class SoapSamlBindingSerializer : ISoapSamlSeriailzer<SamlMessage>
    {
        /// <summary>
        /// Saml message serializer.
        /// </summary>
        private SamlProtocolSerializer samlProtocolSerializer;

        /// <summary>
        /// SOAPMessage Veriosn
        /// </summary>
        private MessageVersion soapMessageVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSamlBindingSerializer"/> class.
        /// </summary>
        public SoapSamlBindingSerializer()
            : this(new SamlProtocolSerializer())
        { }

        /// <summary>
        /// Initializes a new instance for SOAP 1.1, the version of the SAML SOAP binding.
        /// </summary>
        public SoapSamlBindingSerializer(SamlProtocolSerializer samlProtocolSerializer)
            : this(samlProtocolSerializer, MessageVersion.Soap11)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSamlBindingSerializer"/> class.
        /// </summary>
        /// <param name="samlProtocolSerializer">Saml message serializer.</param>
        /// <param name="soapMessageVersion">SOAPMessage Veriosn</param>
        public SoapSamlBindingSerializer(SamlProtocolSerializer samlProtocolSerializer, MessageVersion soapMessageVersion)
        {
            Contract.Requires<ArgumentNullException>(samlProtocolSerializer != null, "samlProtocolSerializer");

            this.samlProtocolSerializer = samlProtocolSerializer;
            // The version may be null; Message.CreateMessage then decides how a null version is
            // handled.
            this.soapMessageVersion = soapMessageVersion;
        }


        /// <summary>
        /// Gets or sets SAML Serializer
        /// </summary>
        public SamlProtocolSerializer SamlProtocolSerializer
        {
            get
            {
                return samlProtocolSerializer;
            }

            set
            {
                Contract.Requires<ArgumentNullException>(value != null, "value");

                samlProtocolSerializer = value;
            }
        }

        /// <summary>
        /// Gets SOAP message version.
        /// </summary>
        public MessageVersion SoapMessageVersion
        {
            get
            {
                return soapMessageVersion;
            }
        }
        /// <summary>
        /// Reads a SAML message out of a SOAP message
        /// </summary>
        /// <param name="soapMessage">The message to be read</param>
        /// <returns>A SAML message</returns>
        /// <exception cref="ArgumentNullException"><paramref name="soapMessage"/> is null</exception>
        /// <exception cref="Saml11SerializationException">Can not find SAML message in soapMessage, or can not read SAML Message.</exception>
        public virtual SamlMessage ReadProtocolMessage(Message soapMessage)
        {
            Contract.Requires<ArgumentNullException>(soapMessage != null, "soapMessage");

            //unwrap the message body, to get the SAML message.
            XmlReader reader = soapMessage.GetReaderAtBodyContents();
            SamlMessage samlMessage = samlProtocolSerializer.ReadSamlMessage(reader);
            Contract.Ensures(Contract.Result<SamlMessage>() != null);
            return samlMessage;
        }

        /// <summary>
        /// Writes a SAML message into a SOAP message.
        /// </summary>
        /// <param name="samlMessage">The SAML message to write.</param>
        /// <returns>The SOAP message which contains SAML message.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="samlMessage"/> is <c>null</c>.</exception>
        public virtual Message WriteProtocolMessage(SamlMessage samlMessage)
        {
            Contract.Requires<ArgumentNullException>(samlMessage != null, "samlMessage");

            // The action is null because SAML SOAP binding messages carry no SOAP action header.
            Message message = Message.CreateMessage(this.soapMessageVersion, null, new SamlBodyWriter(samlProtocolSerializer, samlMessage));
            Contract.Ensures(Contract.Result<Message>() != null);

            return message;
        }

        /// <summary>
        /// Saml body writer for SOAP message.
        /// </summary>
        private class SamlBodyWriter : BodyWriter
        {
            /// <summary>
            /// Saml message to process
            /// </summary>
            private SamlMessage samlMessage;

            /// <summary>
            /// Saml messsage serializer
            /// </summary>
            private SamlProtocolSerializer samlProtocolSerializer;

            /// <summary>
            /// Initializes a new instance of the <see cref="SoapSamlBindingSerializer+SamlBodyWriter"/> class.
            /// </summary>
            /// <param name="samlProtocolSerializer">The saml protocol serializer.</param>
            /// <param name="samlMessage">The saml message.</param>
            public SamlBodyWriter(SamlProtocolSerializer samlProtocolSerializer, SamlMessage samlMessage)
                : base(true)
            {
                Contract.Requires<ArgumentNullException>(samlProtocolSerializer != null, "samlProtocolSerializer");
                Contract.Requires<ArgumentNullException>(samlMessage != null, "samlMessage");

                this.samlMessage = samlMessage;
                this.samlProtocolSerializer = samlProtocolSerializer;
            }

            /// <summary>
            /// When implemented in a derived class, passes the message body to the specified <see cref="T:System.Xml.XmlDictionaryWriter"/>.
            /// </summary>
            /// <param name="writer">The <see cref="T:System.Xml.XmlDictionaryWriter"/> to pass the message body to.</param>
            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                //write XML element of SAML message.
                this.samlProtocolSerializer.WriteSamlMessage(writer, this.samlMessage);
            }
        }
    }
}
