/*
 * Writes and reads the policy AppliesTo element that wraps a WS-Addressing endpoint reference; the
 * writer fixes the element name and namespace, while the reader expects its caller to have matched
 * the element already.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.Xml;
	using Microsoft.IdentityModel.Protocols.WSTrust;
	using System;
	using System.Diagnostics.Contracts;
	using Diagnostic;
	using Microsoft.IdentityModel;

	internal static class WSTrustSerializationHelper
	{
		public static void WriteAppliesTo(XmlWriter writer, EndpointAddress appliesTo, AddressingVersion addressingVersion)
		{
			Contract.Requires<ArgumentNullException>(writer != null);
			Contract.Requires<ArgumentNullException>(appliesTo != null);
			Contract.Requires<ArgumentNullException>(addressingVersion != null);

			// Always uses the wsp prefix and the 2004/09 policy namespace; addressingVersion
			// governs only the endpoint reference written inside.
			writer.WriteStartElement("wsp", "AppliesTo", "http://schemas.xmlsoap.org/ws/2004/09/policy");
			appliesTo.WriteTo(addressingVersion, writer);
			writer.WriteEndElement();
		}

		public static EndpointAddress ReadAppliesTo(XmlReader reader)
		{
			Contract.Requires<ArgumentNullException>(reader != null);

			EndpointAddress appliesTo = null;
			// An empty element leaves appliesTo null and reaches the throw below without the
			// reader being advanced.
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				appliesTo = EndpointAddress.ReadFrom(XmlDictionaryReader.CreateDictionaryReader(reader));
				reader.ReadEndElement();
			}
		
			if (appliesTo == null)
			{
				throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new WSTrustSerializationException("The WS-Trust message has an empty 'AppliesTo'. The element must contain an EndpointAddress as its child element."));
			}

			return appliesTo;
		}
	}
}
