using System;
using System.Diagnostics.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Solmeren.IdentityModel.Configuration;
using Diagnostic;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Protocols.Saml2;

namespace Solmeren.IdentityModel.Service
{
    /// <summary>
    /// Provides methods for serializing SAML message into SOAP message and for reading SAML message out of
    /// SOAP messages.
    /// </summary>
    /// <remarks>
    /// This class uses the <see cref="Saml2ProtocolSerializer"/> to serialize and de-serialize messages.
    /// </remarks>
    internal class SoapSaml2BindingSerializer : ISoapSamlSeriailzer<Saml2Message>
    {
        /// <summary>
        /// Saml message serializer.
        /// </summary>
        private Saml2ProtocolSerializer samlProtocolSerializer;


        /// <summary>
        /// SOAPMessage Veriosn
        /// </summary>
        private MessageVersion soapMessageVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSaml2BindingSerializer"/> class.
        /// </summary>
        public SoapSaml2BindingSerializer()
            : this(new Saml2ProtocolSerializer())
        { }

        /// <summary>
        /// Initializes a new instance for SOAP 1.1, the version of the SAML SOAP binding.
        /// </summary>
        public SoapSaml2BindingSerializer(Saml2ProtocolSerializer samlProtocolSerializer)
            : this(samlProtocolSerializer, MessageVersion.Soap11)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapSaml2BindingSerializer"/> class.
        /// </summary>
        /// <param name="samlProtocolSerializer">Saml message serializer.</param>
        /// <param name="soapMessageVersion">SOAPMessage Veriosn</param>
        public SoapSaml2BindingSerializer(Saml2ProtocolSerializer samlProtocolSerializer, MessageVersion soapMessageVersion)
        {
            Contract.Requires<ArgumentNullException>(samlProtocolSerializer != null, "samlProtocolSerializer");

            this.samlProtocolSerializer = samlProtocolSerializer;
            // The version may be null; Message.CreateMessage then decides how a null version is
            // handled.
            this.soapMessageVersion = soapMessageVersion;
        }

        /// <summary>
        /// Gets SAML Serializer
        /// </summary>
        public Saml2ProtocolSerializer SamlProtocolSerializer 
        { 
            get
            {
                return samlProtocolSerializer;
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
        /// Reads a SAML message out of a SOAP message.
        /// </summary>
        /// <param name="soapMessage">The message to be read.</param>
        /// <returns>The SAML messsage.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="soapMessage"/> is null.</exception>
        /// <exception cref="CommonException">The SAML message is not read corretly.</exception>
        public virtual Saml2Message ReadProtocolMessage(Message soapMessage)
        {
            Contract.Requires<ArgumentNullException>(soapMessage != null, "soapMessage");
            //unwrap the message body, to get the SAML message.
            XmlReader reader = soapMessage.GetReaderAtBodyContents();
            
            var samlMessage  = this.samlProtocolSerializer.ReadSamlMessage(reader);
            Contract.Ensures(Contract.Result<Saml2Message>() != null);
            return samlMessage;
        }

        /// <summary>
        /// Writes a SAML message into a SOAP message.
        /// </summary>
        /// <param name="samlMessage">The SAML message to write.</param>
        /// <returns>The SOAP message which contains SAML message.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="samlMessage"/> is <c>null</c>.</exception>
        public virtual Message WriteProtocolMessage(Saml2Message samlMessage)
        {
            Contract.Requires<ArgumentNullException>(samlMessage != null, "samlMessage");

            // The action is null because SAML SOAP binding messages carry no SOAP action header.
            var message = Message.CreateMessage(this.soapMessageVersion, null, new SamlBodyWriter(this.samlProtocolSerializer, samlMessage));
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
            private Saml2Message samlMessage;

            /// <summary>
            /// Saml messsage serializer
            /// </summary>
            private Saml2ProtocolSerializer samlProtocolSerializer;

            /// <summary>
            /// Initializes a new instance of the <see cref="SoapSaml2BindingSerializer+SamlBodyWriter"/> class.
            /// </summary>
            /// <param name="samlProtocolSerializer">The saml protocol serializer.</param>
            /// <param name="samlMessage">The saml message.</param>
            public SamlBodyWriter(Saml2ProtocolSerializer samlProtocolSerializer, Saml2Message samlMessage)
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
