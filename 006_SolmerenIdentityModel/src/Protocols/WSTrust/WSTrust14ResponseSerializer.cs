namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using Diagnostic;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    /// <summary>
    /// Serializer for the WS-Trust version 1.4.
    /// </summary>
    public class WSTrust14ResponseSerializer : WSTrust13ResponseSerializer
    {
        /// <summary>
        /// Reads the ws-trust1.4 xml element.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="rstr">The Request Security Token Response <see cref="RequestSecurityTokenResponse"/>.</param>
        /// <param name="context">The serialization context.</param>
        public override void ReadXmlElement( XmlReader reader, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context )
        {
            // Typed responses store challenges in their properties, and any other element,
            // AppliesTo included, goes to the base reader. Plain responses read AppliesTo here and
            // keep challenges in Properties.
            IcRequestSecurityTokenResponse icRstr = rstr as IcRequestSecurityTokenResponse;
            if ( icRstr != null )
            {
                if ( reader.IsStartElement( "InteractiveChallenge", "http://docs.oasis-open.org/ws-sx/ws-trust/200802" ) )
                {
                    // Unlike the plain path, a null result is assigned here and can overwrite an
                    // earlier value.
                    icRstr.InteractiveChallenge = WSTrust14SerializationHelper.ReadInteractiveChallenge( reader );
                }
                else if ( reader.IsStartElement( "InteractiveChallengeResponse", "http://docs.oasis-open.org/ws-sx/ws-trust/200802" ) )
                {
                    icRstr.InteractiveChallengeResponse = WSTrust14SerializationHelper.ReadInteractiveChallengeResponse( reader );
                }
                else
                {
                    base.ReadXmlElement( reader, rstr, context );
                }
            }
            else
            {
                if ( reader.IsStartElement( "AppliesTo", "http://www.w3.org/ns/ws-policy" ) )
                {
                    rstr.AppliesTo = WSTrustSerializationHelper.ReadAppliesTo( reader );
                }
                else if ( reader.IsStartElement( "InteractiveChallenge", "http://docs.oasis-open.org/ws-sx/ws-trust/200802" ) )
                {
                    InteractiveChallenge challenge = WSTrust14SerializationHelper.ReadInteractiveChallenge( reader );
                    if ( challenge != null )
                    {
                        rstr.Properties["InteractiveChallenge"] = challenge;
                    }
                }
                else if ( reader.IsStartElement( "InteractiveChallengeResponse", "http://docs.oasis-open.org/ws-sx/ws-trust/200802" ) )
                {
                    InteractiveChallengeResponse challengeResponse = WSTrust14SerializationHelper.ReadInteractiveChallengeResponse( reader );
                    if ( challengeResponse != null )
                    {
                        rstr.Properties["InteractiveChallengeResponse"] = challengeResponse;
                    }
                }
                else
                {
                    base.ReadXmlElement( reader, rstr, context );
                }
            }
        }

        /// <summary>
        /// Writes the known elements of the response, including the interactive challenge or its response.
        /// </summary>
        /// <param name="rstr">The Request Security Token Response <see cref="RequestSecurityTokenResponse"/>.</param>
        /// <param name="writer">The writer the Request Security Token is to be written to.</param>
        /// <param name="context">The serialization context.</param>
        public override void WriteKnownResponseElement( RequestSecurityTokenResponse rstr, XmlWriter writer, WSTrustSerializationContext context )
        {
            // Base elements are written first, so challenge elements always follow the standard
            // response content.
            base.WriteKnownResponseElement( rstr, writer, context );
            IcRequestSecurityTokenResponse icRstr = rstr as IcRequestSecurityTokenResponse;
            if ( icRstr != null )
            {
                // When both are set, only the challenge is written and the challenge response is
                // dropped.
                if ( icRstr.InteractiveChallenge != null )
                {
                    this.WriteXmlElement( writer, "InteractiveChallenge", icRstr.InteractiveChallenge, rstr, context );
                }
                else if ( icRstr.InteractiveChallengeResponse != null )
                {
                    this.WriteXmlElement( writer, "InteractiveChallengeResponse", icRstr.InteractiveChallengeResponse, rstr, context );
                }
            }
        }

        /// <summary>
        /// Writes an element within the Request Security Token Response.
        /// </summary>
        /// <param name="writer">xml writer</param>
        /// <param name="elementName">either the name or the known element name/property name.</param>
        /// <param name="elementValue">the value of the element.</param>
        /// <param name="rstr">instance of the response.</param>
        /// <param name="context">for serialization.</param>
        public override void WriteXmlElement( XmlWriter writer, string elementName, object elementValue, RequestSecurityTokenResponse rstr, WSTrustSerializationContext context )
        {
            // The casts assume the value types match the element names; a mismatch throws
            // InvalidCastException.
            if ( StringComparer.Ordinal.Equals( elementName, "InteractiveChallenge" ) )
            {
                WSTrust14SerializationHelper.WriteInteractiveChallenge( writer, ( InteractiveChallenge )elementValue );
            }
            else if ( StringComparer.Ordinal.Equals( elementName, "InteractiveChallengeResponse" ) )
            {
                WSTrust14SerializationHelper.WriteInteractiveChallengeResponse( writer, ( InteractiveChallengeResponse )elementValue );
            }
            else
            {
                base.WriteXmlElement( writer, elementName, elementValue, rstr, context );
            }
        }
    }
}
