/*
 * Reads and writes a token wrapped in an XML EncryptedData element, using a symmetric key and an
 * inner handler from the containing collection. ReadToken resolves the key through the configured
 * ServiceTokenResolver and decrypts the payload. It then hands the decrypted XML to the containing
 * collection, which picks whichever handler recognises the inner token. WriteToken goes the other
 * way: the collection's handler for the inner token's type serialises it to memory, and that
 * buffer is encrypted and written out.
 */
using Diagnostic;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Solmeren.IdentityModel.Protocols.XmlEncryption;

namespace Solmeren.IdentityModel.Tokens
{
    public class SolmerenEncryptedSecurityTokenHandler : EncryptedSecurityTokenHandler
    {
        public override SecurityToken ReadToken(XmlReader reader)
        {
            Contract.Assume(reader != null);

            if (!CanReadToken(reader))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, "Cannot read SecurityToken.");
            }
            Contract.Assume(this.Configuration != null, "The Configuration property of this SecurityTokenHandler is set to null. Tokens cannot be read or validated in this state. Set this property or add this SecurityTokenHandler to a SecurityTokenHandlerCollection with a valid Configuration property.");
            if (this.Configuration.ServiceTokenResolver == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1016);
            }

            // The key-info serializer lets the reader interpret the key identifier clauses inside
            // the encrypted element.
            EncryptedData encryptedData = new EncryptedData(this.KeyInfoSerializer);
            encryptedData.ReadXml(reader);

            SecurityKey key = null;
            // Each clause is offered to the resolver in order, and the first one that yields a key
            // ends the search.
            foreach (SecurityKeyIdentifierClause c in encryptedData.KeyIdentifier)
            {
                this.Configuration.ServiceTokenResolver.TryResolveSecurityKey(c, out key);
                if (key != null)
                {
                    break;
                }
            }

            // If no clause resolves, the identifier is asked to build the key itself; this works
            // only when the identifier can create one.
            if (key == null && encryptedData.KeyIdentifier.CanCreateKey)
            {
                key = encryptedData.KeyIdentifier.CreateKey();
            }

            if (key == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new EncryptedTokenDecryptionFailedException(SR.ID0101Format(encryptedData.KeyIdentifier.ToString())));
            }

            // Only symmetric keys are accepted, because the payload is decrypted with a
            // SymmetricAlgorithm.
            SymmetricSecurityKey sk = key as SymmetricSecurityKey;
            if (sk == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenException(SR.ID0102));
            }

            // When the element has no EncryptionMethod, a null algorithm is passed and the key
            // picks its own.
            string alg = encryptedData.EncryptionMethod != null ? encryptedData.EncryptionMethod.Algorithm.AbsoluteUri : null;
            byte[] decryptedBuffer;
            using (SymmetricAlgorithm alg2 = sk.GetSymmetricAlgorithm(alg))
            {
                decryptedBuffer = encryptedData.Decrypt(alg2);
            }

            // The decrypted bytes are parsed as a standalone XML document with maximum quotas, so
            // large inner tokens are not rejected by reader limits.
            using (XmlReader innerReader = XmlDictionaryReader.CreateTextReader(decryptedBuffer, XmlDictionaryReaderQuotas.Max))
            {
                // Without a containing collection the inner token cannot be identified, and the
                // call fails as if no handler recognised it.
                if (this.ContainingCollection != null && this.ContainingCollection.CanReadToken(innerReader))
                {
                    return this.ContainingCollection.ReadToken(innerReader);
                }

                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1017Format(innerReader.LocalName, innerReader.NamespaceURI));
            }
        }

        public override void WriteToken(XmlWriter writer, SecurityToken token)
        {
            Contract.Assume(writer != null);
            Contract.Assume(token != null);
            Contract.Assume(token is EncryptedSecurityToken);
            // A containing collection is required, because it is the only source of the handler
            // for the inner token.
            if (this.ContainingCollection == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1018);
            }

            EncryptedSecurityToken encryptedSecurityToken = token as EncryptedSecurityToken;
            EncryptedData encrytedData = new EncryptedData(this.KeyInfoSerializer);

            // serialize the inner token to a memory stream so we can encrypt its contents.
            using (MemoryStream ms = new MemoryStream())
            {
                Type tokenType = encryptedSecurityToken.Token.GetType();
                SecurityTokenHandler securityTokenHandler = this.ContainingCollection[tokenType];
                if (securityTokenHandler == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1019Format(tokenType));
                }
                // The inner writer is disposed before the buffer is read, which flushes all of the
                // serialised token into the stream.
                using (XmlWriter innerWriter = XmlDictionaryWriter.CreateTextWriter(ms, System.Text.Encoding.UTF8, false))
                {
                    securityTokenHandler.WriteToken(innerWriter, encryptedSecurityToken.Token);
                }

                // set up the encryption
                EncryptingCredentials encryptingCredentials = encryptedSecurityToken.EncryptingCredentials;
                encrytedData.Type = XmlEncryptionConstants.EncryptedDataTypes.Element;
                encrytedData.EncryptionMethod = new EncryptionMethod() { Algorithm = new Uri(encryptingCredentials.Algorithm) };
                // The key identifier from the credentials is written with the element, so that
                // ReadToken can later resolve the same key.
                encrytedData.KeyIdentifier = encryptingCredentials.SecurityKeyIdentifier;

                SymmetricSecurityKey sk = encryptingCredentials.SecurityKey as SymmetricSecurityKey;
                if (sk == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenException(SR.ID0102));
                }

                // encrypt the token
                using (SymmetricAlgorithm alg = sk.GetSymmetricAlgorithm(encryptingCredentials.Algorithm))
                {
                    // GetBuffer can be longer than the written data, so only the first ms.Length
                    // bytes are encrypted.
                    encrytedData.Encrypt(alg, ms.GetBuffer(), 0, (int)ms.Length);
                }
            }

            // write out the encrypted Xml element
            encrytedData.WriteXml(writer);
        }
    }
}
