namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.ServiceModel.Security;
    using System.Xml;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Tokens;

    /// <summary>
    /// Helpers shared by the SAML protocol serializers: default key info serializer and
    /// resolution endpoint, enveloped XML signatures of protocol messages.
    /// </summary>
    internal static class SamlUtil
    {
        private const string DSigNamespace = "http://www.w3.org/2000/09/xmldsig#";

        /// <summary>
        /// A key info serializer that reads and writes X509 certificates (ds:X509Data) and
        /// encrypted keys itself and hands everything else to <paramref name="innerSerializer"/>
        /// (WS-Security's when null).
        /// </summary>
        public static SecurityTokenSerializer CreateDefaultX509KeyInfoSerializer(SecurityTokenSerializer innerSerializer = null)
        {
            return new X509KeyInfoSerializer(innerSerializer ?? WSSecurityTokenSerializer.DefaultInstance);
        }

        /// <summary>
        /// Resolves artifacts against the relying parties and claims providers of the current
        /// configuration.
        /// </summary>
        public static IResolutionEndpoint CreateDefaultResoulutionEndppoint()
        {
            return new ConfigurationResolutionEndpoint(TokenIssuerSection.Current, LookupType.RealyingParty | LookupType.ClaimsProvider);
        }

        /// <summary>
        /// Signs <paramref name="element"/> (which must carry an ID attribute) with an enveloped,
        /// exclusive-c14n signature inserted after <paramref name="insertAfter"/> (or as first
        /// child when null).
        /// </summary>
        public static void SignElement(XmlElement element, string id, SigningCredentials credentials, XmlNode insertAfter)
        {
            AsymmetricSecurityKey key = credentials.SigningKey as AsymmetricSecurityKey;
            if (key == null)
            {
                throw new NotSupportedException("Only asymmetric signing keys are supported for SAML protocol messages.");
            }

            var signedXml = new SamlSignedXml(element);
            signedXml.SigningKey = key.GetAsymmetricAlgorithm(credentials.SignatureAlgorithm, true);
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = credentials.SignatureAlgorithm;

            var reference = new Reference("#" + id);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            reference.DigestMethod = credentials.DigestAlgorithm;
            signedXml.AddReference(reference);

            X509Certificate2 certificate = GetCertificate(credentials.SigningKeyIdentifier);
            if (certificate != null)
            {
                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificate));
                signedXml.KeyInfo = keyInfo;
            }

            signedXml.ComputeSignature();
            XmlElement signature = (XmlElement)element.OwnerDocument.ImportNode(signedXml.GetXml(), true);
            if (insertAfter != null)
            {
                element.InsertAfter(signature, insertAfter);
            }
            else
            {
                element.PrependChild(signature);
            }
        }

        /// <summary>
        /// Verifies the enveloped signature of <paramref name="element"/>, if any. The key comes
        /// from <paramref name="resolver"/>, by the certificate in KeyInfo or else by the issuer
        /// name. Returns the credentials that verified it, or null when the element is unsigned
        /// or no resolver is given.
        /// </summary>
        /// <exception cref="CryptographicException">The signature is present but invalid or its
        /// key cannot be resolved.</exception>
        public static SigningCredentials VerifyElement(XmlElement element, string id, string issuer, SecurityTokenResolver resolver)
        {
            XmlElement signatureElement = null;
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child != null && child.LocalName == "Signature" && child.NamespaceURI == DSigNamespace)
                {
                    signatureElement = child;
                    break;
                }
            }

            if (signatureElement == null || resolver == null)
            {
                return null;
            }

            var signedXml = new SamlSignedXml(element);
            signedXml.LoadXml(signatureElement);
            if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != "#" + id)
            {
                throw new CryptographicException("The signature must reference the signed message.");
            }

            SecurityKeyIdentifierClause clause = null;
            SecurityKey key = null;
            foreach (KeyInfoClause keyInfoClause in signedXml.KeyInfo)
            {
                var x509Data = keyInfoClause as KeyInfoX509Data;
                if (x509Data != null && x509Data.Certificates != null && x509Data.Certificates.Count > 0)
                {
                    var candidate = new X509RawDataKeyIdentifierClause(((X509Certificate)x509Data.Certificates[0]).GetRawCertData());
                    if (resolver.TryResolveSecurityKey(candidate, out key))
                    {
                        clause = candidate;
                        break;
                    }
                }
            }

            Uri issuerUri;
            if (key == null && issuer != null && Uri.TryCreate(issuer, UriKind.Absolute, out issuerUri))
            {
                var candidate = new SolmerenSecurityKeyIdentifierClause(issuerUri);
                if (resolver.TryResolveSecurityKey(candidate, out key))
                {
                    clause = candidate;
                }
            }

            var asymmetricKey = key as AsymmetricSecurityKey;
            if (asymmetricKey == null)
            {
                throw new CryptographicException(String.Format("The signing key of '{0}' could not be resolved.", issuer));
            }

            string signatureMethod = signedXml.SignedInfo.SignatureMethod;
            if (!signedXml.CheckSignature(asymmetricKey.GetAsymmetricAlgorithm(signatureMethod, false)))
            {
                throw new CryptographicException(String.Format("The signature of the message from '{0}' is not valid.", issuer));
            }

            return new SigningCredentials(key, signatureMethod, ((Reference)signedXml.SignedInfo.References[0]).DigestMethod, new SecurityKeyIdentifier(clause));
        }

        /// <summary>
        /// Also finds the SAML 1.1 id attributes (ResponseID, RequestID, AssertionID) when
        /// resolving a same-document reference.
        /// </summary>
        private class SamlSignedXml : SignedXml
        {
            public SamlSignedXml(XmlElement element)
                : base(element)
            {
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                XmlElement element = base.GetIdElement(document, idValue);
                if (element == null && document != null)
                {
                    element = document.SelectSingleNode(String.Format("//*[@ResponseID='{0}' or @RequestID='{0}' or @AssertionID='{0}']", idValue.Replace("'", string.Empty))) as XmlElement;
                }

                return element;
            }
        }

        internal static X509Certificate2 GetCertificate(SecurityKeyIdentifier keyIdentifier)
        {
            if (keyIdentifier == null)
            {
                return null;
            }

            foreach (SecurityKeyIdentifierClause clause in keyIdentifier)
            {
                var rawData = clause as X509RawDataKeyIdentifierClause;
                if (rawData != null)
                {
                    return new X509Certificate2(rawData.GetX509RawData());
                }
            }

            return null;
        }
    }
}
