/*
 * Returns a stored WS-Trust message to a caller that presents a SAML artifact signed with its own
 * key. GetReference first checks that the artifact was issued by the configured issuer, then
 * resolves the caller's key from the realm through the configured SignatureTokenResolver and
 * verifies an RSA-SHA1 signature over the artifact's bytes. Only after both checks does it read
 * the stored data by the artifact's assertion handle, serialize it with its stored trust version,
 * start removing the entry and return the XML as a stream. The configuration and serializer are
 * set once in the constructor and shared by every call.
 */
namespace Solmeren.IdentityModel.Service.ArtifactResolutionService
{
    using System;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Security;
    using System.Threading.Tasks;
    using System.Xml;
    using Solmeren.IdentityModel.Engine.ArtifactStorage;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.WSTrust;
    using Solmeren.IdentityModel.Security;
    using Solmeren.IdentityModel.Tokens;

    /// <summary>
    /// Service that provides ws-fed references to WIF enabled clients
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(AddressFilterMode = AddressFilterMode.Any)]
    internal class WsFedReferenceService : IWsFedReferenceContract
    {
        /// <summary>
        /// Property key under which a stored message carries the WS-Trust version to serialize it
        /// with.
        /// </summary>
        private const string TrustVersionKey = "TrustVersion";

        private readonly WSTrustProtocolSerializer serializer;

        private readonly ArtifactResolutionServiceConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="WsFedReferenceService"/> class.
        /// </summary>
        public WsFedReferenceService() : this(new ArtifactResolutionServiceConfiguration(true), new WSTrustProtocolSerializer())
        {            
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Instance of ArtifactResolutionServiceConfiguration</param>
        /// <param name="serializer">WSTrustSerializer</param>
        public WsFedReferenceService(ArtifactResolutionServiceConfiguration configuration, WSTrustProtocolSerializer serializer)
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>(configuration != null, "configuration", "configuration != null");
            RuntimeFailureMethods.Requires<ArgumentNullException>(serializer != null, "serializer", "serializer != null");

            this.configuration = configuration;
            this.serializer = serializer;
        }

        /// <summary>
        /// Gets the ArtifactResolutionServiceConfiguration
        /// </summary>
        public ArtifactResolutionServiceConfiguration ArtifactResolutionServiceConfiguration
        {
            get
            {
                return this.configuration;
            }
        }

        /// <summary>
        /// Resolves the artifact.
        /// </summary>
        /// <param name="artifact">The artifact.</param>
        /// <param name="realm">The realm.</param>
        /// <param name="signature">The signature.</param>
        /// <returns>The ws-fed message document.</returns>
        public Stream GetReference(string artifact, Uri realm, byte[] signature)
        {
            // An artifact whose encoded issuer does not match the configured IssuerName is refused
            // before any key lookup or storage access.
            ISamlArtifact samlArtifact = SamlArtifact.LoadSamlArtifactFromString(artifact);
            if (!samlArtifact.VerifyArtifact(this.configuration.IssuerName.OriginalString))
            {
                throw new SamlArtifactResolutionServiceException("Bad Issuer");
            }

            // ensure we have a signature
            if (signature == null || signature.Length == 0)
            {
                throw new SamlArtifactResolutionServiceException("request must be signed");
            }

            SecurityKey resolvedKey;

            // The realm serves as the key identifier, so the resolver maps it to the relying
            // party's key; only an asymmetric key is accepted because verification needs a
            // signature deformatter, and the type test runs only when resolution succeeded.
            if (!this.configuration.SignatureTokenResolver.TryResolveSecurityKey(new SolmerenSecurityKeyIdentifierClause(realm), out resolvedKey) || !(resolvedKey is AsymmetricSecurityKey))
            {
                throw new SamlArtifactResolutionServiceException("invalid signing key");
            }

            AsymmetricSecurityKey key = resolvedKey as AsymmetricSecurityKey;
            string rsaSha1SignatureDigest = SecurityAlgorithms.RsaSha1Signature;
            // The digest is taken over the artifact's raw bytes, not its string form, using the
            // hash algorithm CryptoUtil maps from the RSA-SHA1 URI; the deformatter is given the
            // matching OID name so the digest it checks agrees.
            HashAlgorithm hash = CryptoUtil.GetHashAlgorithm(rsaSha1SignatureDigest);
            byte[] digest = hash.ComputeHash(samlArtifact.ToByteArray());
            AsymmetricSignatureDeformatter asymmetricSignatureDeformatter = key.GetSignatureDeformatter(rsaSha1SignatureDigest);
            asymmetricSignatureDeformatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(rsaSha1SignatureDigest));
            if (!asymmetricSignatureDeformatter.VerifySignature(digest, signature))
            {
                throw new SamlArtifactResolutionServiceException("Invalid signature");
            }

            IArtifactStorage storage = this.configuration.ArtifactStorage;
            // The storage's Begin/End pair is wrapped in a Task, and reading Result blocks until
            // the read completes; a storage failure then surfaces from Result as an
            // AggregateException.
            Task<ArtifactStorageData> wsTrustMessageReader = Task.Factory.FromAsync<ArtifactStorageData>(storage.BeginGet(samlArtifact.AssertionHandle, null, null), storage.EndGet);

            ArtifactStorageData wsTrustDataReference = wsTrustMessageReader.Result;
            // Missing data, or data that is not a WSTrustMessage, makes the method return null
            // rather than throw.
            if (wsTrustDataReference != null)
            {
                Microsoft.IdentityModel.Protocols.WSTrust.WSTrustMessage wsTrustMessage = wsTrustDataReference.Data as Microsoft.IdentityModel.Protocols.WSTrust.WSTrustMessage;
                if (wsTrustMessage != null)
                {
                    // retrieve trust version and remove from message
                    System.ServiceModel.Security.TrustVersion messageTrustVersion = System.ServiceModel.Security.TrustVersion.Default;
                    object messageTrustVersionObject;
                    if (wsTrustMessage.Properties.TryGetValue(TrustVersionKey, out messageTrustVersionObject))
                    {
                        messageTrustVersion = (System.ServiceModel.Security.TrustVersion)messageTrustVersionObject;
                        // The version entry is dropped from the message's property bag once it has
                        // been read.
                        wsTrustMessage.Properties.Remove(TrustVersionKey);
                    }

                    MemoryStream messageStream = new MemoryStream();
                    // Disposing the writer flushes it into the MemoryStream; XmlWriter.Create
                    // leaves the underlying stream open by default, so it can still be returned.
                    using (XmlWriter writer = XmlWriter.Create(messageStream))
                    {
                        this.serializer.WriteWsTrustMessage(writer, wsTrustMessage, messageTrustVersion);
                    }

                    // Removal of the entry is started but not awaited, so the reply does not wait
                    // for it to finish.
                    Task.Factory.FromAsync(storage.BeginRemove(samlArtifact.AssertionHandle, null, null), storage.EndRemove);
                    // Writing left the position at the end; without rewinding, the caller would
                    // read an empty body.
                    messageStream.Position = 0; // seek back to start of stream
                    return messageStream;
                }
            }

            return null;
        }
    }
}
