using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{

    /// <summary>
    /// Interface method to make it easy to intechange between the different Saml Serializers. 
    /// The responsibility of this interface is to convert between the generic Token objects and the .Net token objects.
    /// </summary>
    public interface ISamlTokenToSerializerAdaptor
    {
        /// <summary>
        /// Initializes the adaptor, wiring up the resolvers and serializers.
        /// </summary>
        /// <param name="tokenResolver">SecurityToken resolver to resolve KeyIdentifierClause in the SamlObject.</param>
        /// <param name="keyInfoSerializer">KeyInfo serializer.</param>
        /// <returns>Initialized ISamlTokenToSerializerAdaptor object.</returns>
        ISamlTokenToSerializerAdaptor IntitializeAdaptor(SecurityTokenResolver tokenResolver, SecurityTokenSerializer keyInfoSerializer);

        /// <summary>
        /// Read SamlAction object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the SamlAction.</param>
        SamlAction ReadActionFromReader(XmlReader reader);

        /// <summary>
        /// Read a SamlAttribute object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the SamlAttribute.</param>
        SamlAttribute ReadAttributeFromReader(XmlReader reader);
        
        /// <summary>
        /// Read a SamlEvidence object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the SamlEvidence.</param>
        SamlEvidence ReadEvidenceFromReader(XmlReader reader);
        
        /// <summary>
        /// Read a SamlSubject object from xml element.
        /// </summary>
        /// <param name="reader">reader that is positioned at Element of the SamlSubject.</param>
        SamlSubject ReadSubjectFromReader(XmlReader reader);

        /// <summary>
        /// Serializes an SamlAction into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="action">SamlAction object to serialize.</param>
        void WriteActionToWriter(XmlWriter writer, SamlAction action);
        
        /// <summary>
        /// Serializes an SamlAssertion into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="assertion">SamlAssertion object to serialize.</param>
        void WriteAssertionToWriter(XmlWriter writer, SamlAssertion assertion);
        
        /// <summary>
        /// Serializes an SamlAttribute into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="attribute">SamlAttribute object to serialize.</param>
        void WriteAttributeToWriter(XmlWriter writer, SamlAttribute attribute);

        /// <summary>
        /// Serializes an SamlEvidence into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="evidence">SamlEvidence object to serialize.</param>
        void WriteEvidenceToWriter(XmlWriter writer, SamlEvidence evidence);

        /// <summary>
        /// Serializes an SamlSubject into xml.
        /// </summary>
        /// <param name="writer">writer to use to serialize the action.</param>
        /// <param name="subject">SamlSubject object to serialize.</param>
        void WriteSubjectToWriter(XmlWriter writer, SamlSubject subject);
    }
}
