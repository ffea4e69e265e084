using System.IdentityModel.Selectors;
using System.Xml;
using Microsoft.IdentityModel.Tokens.Saml2;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    /// <summary>
    /// Interface method to make it easy to intechange between the different Saml 2.0 Serializers. 
    /// The responsibility of this interface is to convert between the generic Token objects and the .Net token objects.
    /// </summary>
    /// <remarks>
    /// <para>This targets the SAML 2.0 Spec os-01.</para>
    /// </remarks>
    public interface ISaml2TokenToSerializerAdaptor
    {
        /// <summary>
        /// Initializes the adaptor, wiring up the resolvers and serializers.
        /// </summary>
        /// <param name="signatureTokenResolver">Signature resolver to resolve KeyIdentifierClause in the SamlObject.</param>
        /// <param name="encryptionTokenResolver">Encryption resolver to resolve KeyIdentifierClause in the SamlObject.</param>
        /// <param name="keyInfoSerializer">KeyInfo serializer.</param>
        /// <returns>Initialized ISaml2TokenToSerializerAdaptor object.</returns>
        ISaml2TokenToSerializerAdaptor IntitializeAdaptor(SecurityTokenResolver signatureTokenResolver, SecurityTokenResolver encryptionTokenResolver, SecurityTokenSerializer keyInfoSerializer);

        /// <summary>
        /// Read Saml2Action object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2Action.</param>
        Saml2Action ReadActionFromReader(XmlReader reader);

        /// <summary>
        /// Read Saml2Assertion object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2Assertion.</param>
        Saml2Assertion ReadAssertionFromReader(XmlReader reader);

        /// <summary>
        /// Read Saml2Attribute object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2Attribute.</param>
        Saml2Attribute ReadAttributeFromReader(XmlReader reader);

        /// <summary>
        /// Read value from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the attribute value.</param>
        /// <param name="attribute"><see cref="Saml2Attribute"/> object that the value is read for.</param>
        string ReadAttributeValueFromReader(XmlReader reader, Saml2Attribute attribute);

        /// <summary>
        /// Read Saml2Conditions object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2Conditions.</param>
        Saml2Conditions ReadConditionsFromReader(XmlReader reader);

        /// <summary>
        /// Read Saml2NameIdentifier object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2NameIdentifier.</param>
        Saml2NameIdentifier ReadEncryptedIdFromReader(XmlReader reader);

        /// <summary>
        /// Read Saml2Evidence object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2Evidence.</param>
        Saml2Evidence ReadEvidenceFromReader(XmlReader reader);

        /// <summary>
        /// Read Saml2NameIdentifier object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2NameIdentifier.</param>
        Saml2NameIdentifier ReadIssuerFromReader(XmlReader reader);

        /// <summary>
        /// Read Saml2NameIdentifier object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2NameIdentifier.</param>
        /// <param name="parentElement">server which owns the Nameid.</param>
        Saml2NameIdentifier ReadNameIdFromReader(XmlReader reader, string parentElement);
        
        /// <summary>
        /// Read Saml2Subject object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the Saml2Subject.</param>
        Saml2Subject ReadSubjectFromReader(XmlReader reader);
        
        /// <summary>
        /// Serializes an Saml2Action into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="action">Saml2Action object to serialize.</param>
        void WriteActionToWriter(XmlWriter writer, Saml2Action action);
        
        /// <summary>
        /// Serializes an Saml2Assertion into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="assertion">Saml2Assertion object to serialize.</param>
        void WriteAssertionToWriter(XmlWriter writer, Saml2Assertion assertion);
        
        /// <summary>
        /// Serializes an Saml2Attribute into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="attribute">Saml2Attribute object to serialize.</param>
        void WriteAttributeToWriter(XmlWriter writer, Saml2Attribute attribute);

        /// <summary>
        /// Serializes an Saml2Conditions into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="conditions">Saml2Conditions object to serialize.</param>
        void WriteConditionsToWriter(XmlWriter writer, Saml2Conditions conditions);
        
        /// <summary>
        /// Serializes an Saml2Evidence into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="evidence">Saml2Evidence object to serialize.</param>
        void WriteEvidenceToWriter(XmlWriter writer, Saml2Evidence evidence);

        /// <summary>
        /// Serializes an Saml2NameIdentifier into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="issuer">Saml2NameIdentifier object to serialize.</param>
        void WriteIssuerToWriter(XmlWriter writer, Saml2NameIdentifier issuer);

        /// <summary>
        /// Serializes an Saml2NameIdentifier into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="nameId">Saml2NameIdentifier object to serialize.</param>
        void WriteNameIdToWriter(XmlWriter writer, Saml2NameIdentifier nameId);

        /// <summary>
        /// Serializes an Saml2Subject into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="subject">Saml2Subject object to serialize.</param>
        void WriteSubjectToWriter(XmlWriter writer, Saml2Subject subject);
    }
}
