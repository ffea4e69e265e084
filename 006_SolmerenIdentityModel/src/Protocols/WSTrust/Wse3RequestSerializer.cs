/*
 * Changes only how AppliesTo is written by the Feb 2005 request serializer, using WS-Addressing
 * August 2004; every other element goes to the base writer.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.Xml;
	using Diagnostic;
	using Microsoft.IdentityModel.Protocols.WSTrust;

	/// <summary>
	/// Reproduces WSE 3's serialization that differs from newer bits.
	/// </summary>
	internal class Wse3RequestSerializer : WSTrustFeb2005RequestSerializer
	{
		public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityToken rst, WSTrustSerializationContext context)
		{
			if (StringComparer.Ordinal.Equals(elementName, "AppliesTo"))
			{
				// A value that is not an EndpointAddress becomes null here and fails the helper's
				// non-null requirement.
				EndpointAddress appliesTo = elementValue as EndpointAddress;
				WSTrustSerializationHelper.WriteAppliesTo(writer, appliesTo, AddressingVersion.WSAddressingAugust2004);
			}
			else
			{
				base.WriteXmlElement(writer, elementName, elementValue, rst, context);
			}
		}
	}
}
