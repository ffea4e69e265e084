/*
 * Response counterpart of the WSE 3 request writer: AppliesTo is written with WS-Addressing August
 * 2004, and every other element is written by the Feb 2005 base.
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
	internal class Wse3ResponseSerializer : WSTrustFeb2005ResponseSerializer
	{
		public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context)
		{
			if (StringComparer.Ordinal.Equals(elementName, "AppliesTo"))
			{
				// The as-cast turns a non-EndpointAddress value into null, which the helper's
				// non-null requirement rejects.
				EndpointAddress appliesTo = elementValue as EndpointAddress;
				WSTrustSerializationHelper.WriteAppliesTo(writer, appliesTo, AddressingVersion.WSAddressingAugust2004);
			}
			else
			{
				base.WriteXmlElement(writer, elementName, elementValue, rstr, context);
			}
		}
	}
}
