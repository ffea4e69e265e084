// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): XML helpers of the SAML handlers (internal): element access,
// SAML date format, and the enveloped XML signature (System.Security.Cryptography.Xml).
namespace Microsoft.IdentityModel.Tokens.Saml2
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using Microsoft.IdentityModel.SecurityTokenService;

    internal static class Saml2Xml
    {
        public const string DsNamespace = "http://www.w3.org/2000/09/xmldsig#";
        public const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        public const string ClaimsNamespace = "http://schemas.xmlsoap.org/ws/2009/09/identity/claims";

        public static XmlElement Child(XmlElement parent, string localName, string ns)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                var e = node as XmlElement;
                if (e != null && e.LocalName == localName && e.NamespaceURI == ns) return e;
            }
            return null;
        }

        public static XmlReader ReaderAt(XmlElement element)
        {
            var reader = new XmlNodeReader(element);
            reader.MoveToContent();
            return reader;
        }

        /// <summary>The element the reader stands on, read as a whole.</summary>
        public static XmlElement Element(XmlReader reader, string localName, string ns)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            reader.MoveToContent();
            if (!reader.IsStartElement(localName, ns)) throw new XmlException("Expected " + localName + " in " + ns + ", found " + reader.Name + ".");
            var doc = new XmlDocument { PreserveWhitespace = true };
            return (XmlElement)doc.ReadNode(reader);
        }

        public static DateTime ToDateTime(string value)
        {
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
        }

        public static string ToString(DateTime value)
        {
            return value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>An enveloped signature (exclusive c14n) over the element with the given ID; the KeyInfo carries the certificate if there is one.</summary>
        public static XmlElement Sign(XmlDocument doc, string id, SigningCredentials credentials)
        {
            var asymmetric = credentials.SigningKey as AsymmetricSecurityKey;
            if (asymmetric == null) throw new NotSupportedException("SAML assertions are signed with asymmetric keys only.");
            AsymmetricAlgorithm key = asymmetric.GetAsymmetricAlgorithm(credentials.SignatureAlgorithm, true);
            var signedXml = new Saml2SignedXml(doc) { SigningKey = key };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = credentials.SignatureAlgorithm;
            var reference = new Reference("#" + id) { DigestMethod = credentials.DigestAlgorithm };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            var keyInfo = new KeyInfo();
            var x509 = credentials as X509SigningCredentials;
            if (x509 != null)
            {
                keyInfo.AddClause(new KeyInfoX509Data(x509.Certificate));
            }
            else if (credentials.SigningKeyIdentifier != null)
            {
                foreach (var clause in credentials.SigningKeyIdentifier)
                {
                    var raw = clause as X509RawDataKeyIdentifierClause;
                    if (raw != null) keyInfo.AddClause(new KeyInfoX509Data(raw.GetX509RawData()));
                }
            }
            if (keyInfo.Count > 0) signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();
            return (XmlElement)doc.ImportNode(signedXml.GetXml(), true);
        }
    }

    /// <summary>SignedXml that finds the signed element by its SAML "ID" (2.0) or "AssertionID" (1.1) attribute anywhere in the document.</summary>
    internal sealed class Saml2SignedXml : SignedXml
    {
        private readonly XmlDocument document;

        public Saml2SignedXml(XmlDocument document)
            : base(document)
        {
            this.document = document;
        }

        public override XmlElement GetIdElement(XmlDocument doc, string id)
        {
            XmlElement element = base.GetIdElement(doc, id);
            if (element != null) return element;
            foreach (XmlElement candidate in (doc ?? this.document).SelectNodes("//*[@ID or @AssertionID]"))
            {
                if (candidate.GetAttribute("ID") == id || candidate.GetAttribute("AssertionID") == id) return candidate;
            }
            return null;
        }
    }
}
