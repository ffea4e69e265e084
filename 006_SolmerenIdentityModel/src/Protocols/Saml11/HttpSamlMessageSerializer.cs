/*
 * Reads and writes the SAML 1.1 browser profile messages over HTTP. The serializer knows three
 * message types and one binding. On the incoming side the binding turns the base64 SAMLResponse
 * field into a SamlMessage through the protocol serializer. On the outgoing side it writes the
 * payload as XML and base64-encodes it.
 */
using System;
using System.Diagnostics.Contracts;
using System.Text;
using System.Xml;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Http.Bindings;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	/// <summary>
	/// HTTP serializer of the SAML 1.1 / Shibboleth 1.3 browser profiles.
	/// </summary>
	internal class HttpSamlMessageSerializer : HttpMessageSerializer
	{
		private static readonly Type[] MessageTypes = new Type[]
		{
			typeof(HttpShibbolethRequestMessage2),
			typeof(HttpSamlResponseMessage2),
			typeof(HttpSamlArtifactMessage2)
		};

		public HttpSamlMessageSerializer(SamlProtocolSerializer protocolSerializer)
			: base(MessageTypes, new IHttpBinding[] { new HttpSamlPayloadMessageBinding(protocolSerializer) })
		{
			Contract.Requires<ArgumentNullException>(protocolSerializer != null, "protocolSerializer");
		}
	}

	/// <summary>
	/// Base64 XML of the SAMLResponse part of the Browser/POST profile.
	/// </summary>
	internal class HttpSamlPayloadMessageBinding : HttpPayloadMessageBinding<SamlMessage>
	{
		private readonly SamlProtocolSerializer protocolSerializer;

		public HttpSamlPayloadMessageBinding(SamlProtocolSerializer protocolSerializer)
		{
			Contract.Requires<ArgumentNullException>(protocolSerializer != null, "protocolSerializer");
			this.protocolSerializer = protocolSerializer;
		}

		internal SamlProtocolSerializer ProtocolSerializer
		{
			get { return this.protocolSerializer; }
		}

		public override void ProcessIncomingMessage(IHttpProtocolMessage message)
		{
			var payloadMessage = message as IHttpPayloadMessage<SamlMessage>;
			// Nothing is done for messages without a SAML payload, for those whose payload is
			// already set, or when the SAMLResponse text is empty.
			if (payloadMessage == null || payloadMessage.Payload != null || string.IsNullOrEmpty(payloadMessage.Data))
			{
				return;
			}

			byte[] data;
			try
			{
				data = Convert.FromBase64String(payloadMessage.Data);
			}
			catch (FormatException ex)
			{
				// Bad base64 is reported as an HttpMessageException, with the format error kept as
				// the inner exception.
				throw new HttpMessageException("SAMLResponse is not base64 encoded.", ex);
			}

			using (XmlReader reader = XmlDictionaryReader.CreateTextReader(data, XmlDictionaryReaderQuotas.Max))
			{
				payloadMessage.Payload = this.protocolSerializer.ReadSamlMessage(reader);
			}
		}

		protected override string SerializeMessage(SamlMessage payload)
		{
			var builder = new StringBuilder();
			// The XML declaration is left out, and disposing the writer before the builder is read
			// flushes all output into it.
			using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				this.protocolSerializer.WriteSamlMessage(XmlDictionaryWriter.CreateDictionaryWriter(writer), payload);
			}

			// The XML text is encoded as UTF-8 before it is converted to base64.
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(builder.ToString()));
		}
	}
}
