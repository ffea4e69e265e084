/*
 * Extends the WS-Trust 1.3 request serializer with the 1.4 interactive challenge and its response,
 * the federation Freshness element, and AppliesTo in the W3C policy namespace. On reading, each
 * recognized element is parsed and stored either on the request itself or in its Properties bag.
 * On writing, the element name picks the matching helper. Any element not matched by name and
 * namespace falls through to the base serializer unchanged.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using Diagnostic;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Protocols.WSFederation;

    /// <summary>
    /// Based on http://docs.oasis-open.org/ws-sx/ws-trust/200802
    /// </summary>
    public class WSTrust14RequestSerializer : WSTrust13RequestSerializer
    {
        /// <summary>
        /// Reads an element within the request.
        /// </summary>
        /// <param name="reader">reader</param>
        /// <param name="rst">Request to populate with what is parsed out of the xml.</param>
        /// <param name="context">Serialization context.</param>
        public override void ReadXmlElement(XmlReader reader, RequestSecurityToken rst, WSTrustSerializationContext context)
        {
            // Only the W3C policy namespace is matched here; an AppliesTo in any other namespace
            // reaches the base class instead, and ReadAppliesTo throws if the element is empty.
            if (reader.IsStartElement("AppliesTo", "http://www.w3.org/ns/ws-policy"))
            {
                rst.AppliesTo = WSTrustSerializationHelper.ReadAppliesTo(reader);
            }
            else if ( reader.IsStartElement( "InteractiveChallenge", "http://docs.oasis-open.org/ws-sx/ws-trust/200802" ) )
            {
                InteractiveChallenge challenge = WSTrust14SerializationHelper.ReadInteractiveChallenge( reader );
                // If the helper returns null, no key is added, so Properties never holds a null
                // challenge.
                if ( challenge != null )
                {
                    // The key is the same string WriteXmlElement compares elementName against.
                    rst.Properties["InteractiveChallenge"] = challenge;
                }
            }
            else if ( reader.IsStartElement( "InteractiveChallengeResponse", "http://docs.oasis-open.org/ws-sx/ws-trust/200802" ) )
            {
                InteractiveChallengeResponse challengeResponse = WSTrust14SerializationHelper.ReadInteractiveChallengeResponse( reader );
                if ( challengeResponse != null )
                {
                    rst.Properties["InteractiveChallengeResponse"] = challengeResponse;
                }
            }
            else if ( reader.IsStartElement( "Freshness", "http://docs.oasis-open.org/wsfed/federation/200706" ) )
            {
                // Unlike the challenge branches, Freshness is stored without a null check once
                // ReadXml returns.
                Freshness freshness = new Freshness();
                freshness.ReadXml( reader );
                rst.Properties[ "Freshness" ] = freshness;
            }
            else
            {
                base.ReadXmlElement(reader, rst, context);
            }
        }

        /// <summary>
        /// Writes an element within the request.
        /// </summary>
        /// <param name="writer">xml writer</param>
        /// <param name="elementName">either the name or the known element name/property name.</param>
        /// <param name="elementValue">the value of the element.</param>
        /// <param name="rst">instance of the request.</param>
        /// <param name="context">for serialization.</param>
        public override void WriteXmlElement(XmlWriter writer, string elementName, object elementValue, RequestSecurityToken rst, WSTrustSerializationContext context)
        {
            // Names are compared ordinally, so case must match exactly; each branch casts
            // elementValue, which throws InvalidCastException if the value has another type.
            if ( StringComparer.Ordinal.Equals( elementName, "InteractiveChallenge" ) )
            {
                WSTrust14SerializationHelper.WriteInteractiveChallenge( writer, ( InteractiveChallenge )elementValue );
            }
            else if ( StringComparer.Ordinal.Equals( elementName, "InteractiveChallengeResponse" ) )
            {
                WSTrust14SerializationHelper.WriteInteractiveChallengeResponse( writer, ( InteractiveChallengeResponse )elementValue );
            }
            else if ( StringComparer.Ordinal.Equals( elementName, "Freshness" ) )
            {
                Freshness freshness = (Freshness)elementValue;
                freshness.WriteXml( writer );

            }
            else
            {
                // Every other name, including AppliesTo, is written by the 1.3 base serializer.
                base.WriteXmlElement(writer, elementName, elementValue, rst, context);
            }
        }        
    }
}
