/*
 * Handles SOAP SAML artifact resolution: services that redeem artifacts this issuer handed out,
 * and a client that redeems artifacts issued elsewhere. The SAML 2 and SAML 1.1 services check
 * that each artifact names the configured issuer. They then fetch the stored message or token by
 * the artifact's assertion handle, place it in a success response signed with the configured
 * credentials, and remove it from storage, so a second request for that handle finds nothing.
 * Their CreateErrorResponse overrides build Requester-status replies. The client wraps transport,
 * signature and response-check failures in SamlArtifactException. The host and factory place the
 * SAML 1.1 service under WCF hosting.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.IdentityModel.Tokens;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.ServiceModel.Web;

using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Service;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Engine.ArtifactStorage;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Protocols.Saml2;

namespace Solmeren.IdentityModel.Service.ArtifactResolutionService
{
    /// <summary>
    /// The service can run with or without ASP.NET compatibility mode.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    class Saml2ArtifactResolutionService : SoapSamlService<Protocols.Saml2.Saml2Message, Protocols.Saml2.Saml2ArtifactResolve, Protocols.Saml2.Saml2ArtifactResponse>
    {
        /// <summary>
        /// Supplies the issuer name, artifact storage, signing credentials and signature token
        /// resolver used by each request.
        /// </summary>
        readonly ArtifactResolutionServiceConfiguration configuration;

        public Saml2ArtifactResolutionService()
            : this(new ArtifactResolutionServiceConfiguration(true))
        {
        }

        /// <summary>
        /// Builds the SOAP serializer from the configuration's token resolver and the current token
        /// issuer section's OnBehalfOf handlers. A null configuration therefore fails here with
        /// NullReferenceException, before the contract in the next constructor runs.
        /// </summary>
        public Saml2ArtifactResolutionService(ArtifactResolutionServiceConfiguration configuration)
            : this(configuration, new SoapSaml2BindingSerializer(new Protocols.Saml2.Saml2ProtocolSerializer(configuration.SignatureTokenResolver, SamlUtil.CreateDefaultX509KeyInfoSerializer(null), TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration.SecurityTokenHandlerCollectionManager["OnBehalfOf"])))
        {
        }

        public Saml2ArtifactResolutionService(ArtifactResolutionServiceConfiguration configuration, SoapSaml2BindingSerializer soapSamlBindingSerializer)
            : base(soapSamlBindingSerializer)
        {
            Contract.Requires<ArgumentNullException>(soapSamlBindingSerializer != null, "soapSamlBindingSerializer");
            Contract.Requires<ArgumentNullException>(configuration != null, "configuration");
            
            this.configuration = configuration;
        }

        public ArtifactResolutionServiceConfiguration ArtifactResolutionServiceConfiguration
        {
            get
            {
                return configuration;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Generate SAML error response.")]
        public override Protocols.Saml2.Saml2ArtifactResponse ProcessSamlRequest(Protocols.Saml2.Saml2ArtifactResolve artifactRequest)
        {
            Contract.Requires<ArgumentNullException>(artifactRequest != null, "request");
            
            var artifactResponse = new Protocols.Saml2.Saml2ArtifactResponse(new Protocols.Saml2.Saml2Status(Protocols.Saml2.Saml2StatusCode.Success));
            // The issuer is the configured issuer name, and InResponseTo ties the reply to the
            // request Id.
            artifactResponse.Issuer = new Microsoft.IdentityModel.Tokens.Saml2.Saml2NameIdentifier(configuration.IssuerName.OriginalString);
            artifactResponse.InResponseTo = artifactRequest.Id;
            // A request with no issuer value throws, so the response built above is dropped.
            if (artifactRequest.Issuer == null || String.IsNullOrEmpty(artifactRequest.Issuer.Value))
            {
                throw new SamlArtifactResolutionServiceException("Received artifact resolution request without issue");
            }

            // The request must carry signing credentials whose key identifier has at least one
            // non-null first clause.
            if (artifactRequest.SigningCredentials == null || artifactRequest.SigningCredentials.SigningKeyIdentifier == null || artifactRequest.SigningCredentials.SigningKeyIdentifier.Count == 0 ||
                artifactRequest.SigningCredentials.SigningKeyIdentifier[0] == null)
            {
                throw new SamlArtifactResolutionServiceException("ArtifactResolve message must be signed. ArtifactResolve issuer: '{0}'.");
            }

            //Verify artifact request
            if (!String.IsNullOrEmpty(artifactRequest.Artifact))
            {
                // A null or empty Artifact skips this block and yields a signed Success response
                // with no content.
                ISamlArtifact samlArtifact = SamlArtifact.LoadSamlArtifactFromString(artifactRequest.Artifact);

                // An artifact naming another issuer throws instead of returning an empty response.
                if (samlArtifact.VerifyArtifact(configuration.IssuerName.OriginalString))
                {
                    IArtifactStorage artifactStorage = configuration.ArtifactStorage;
                    // The asynchronous pair is used synchronously, with EndGet called at once on
                    // BeginGet's result.
                    ArtifactStorageData δartifact = artifactStorage.EndGet(artifactStorage.BeginGet(samlArtifact.AssertionHandle, (AsyncCallback)null, null));
                    // A missing entry, or stored data that is not a Saml2Message, still returns
                    // Success, but without Response content.
                    if (δartifact != null)
                    {
                        var samlMessage = δartifact.Data as Protocols.Saml2.Saml2Message;
                        if (samlMessage != null)
                        {
                            artifactResponse.Response = new Protocols.Saml2.Saml2ArtifactResponseContent(samlMessage);
                            // The entry is removed only after it has been placed in the response;
                            // a repeated request for that handle then gets Success without
                            // content.
                            artifactStorage.EndRemove(artifactStorage.BeginRemove(samlArtifact.AssertionHandle, (AsyncCallback)null, null));
                        }
                    }
                }
                else
                {
                    throw new SamlArtifactResolutionServiceException("Bad Issuer");
                }
            }

            // Signing credentials are attached only after every check has passed.
            artifactResponse.SigningCredentials = configuration.SigningCredentials;
            return artifactResponse;
        }

        /// <summary>
        /// Builds a Requester-status reply with the configured issuer. InResponseTo is set only
        /// when the failing request is known.
        /// </summary>
        protected override Protocols.Saml2.Saml2ArtifactResponse CreateErrorResponse(Protocols.Saml2.Saml2ArtifactResolve artifactRequest)
        {
            var artifactResponse = new Protocols.Saml2.Saml2ArtifactResponse(new Protocols.Saml2.Saml2Status(Protocols.Saml2.Saml2StatusCode.Requester));
            artifactResponse.Issuer = new Microsoft.IdentityModel.Tokens.Saml2.Saml2NameIdentifier(configuration.IssuerName.OriginalString);
            
            if (artifactRequest != null)
            {
                artifactResponse.InResponseTo = artifactRequest.Id;
            }

            return artifactResponse;
        }
    }

    [Serializable]
    class SamlArtifactException : Exception
    {
        /// <summary>
        /// The serialization constructor does not set this field, so after deserialization
        /// SamlArtifact is null.
        /// </summary>
        readonly ISamlArtifact samlArtifact;

        /// <summary>
        /// The constructors are protected, so callers build instances through the static factory
        /// methods below.
        /// </summary>
        protected SamlArtifactException(string message, ISamlArtifact artifact)
            : base(message)
        {
            samlArtifact = artifact;
        }

        protected SamlArtifactException(string message, Exception innerException, ISamlArtifact artifact)
            : base(message, innerException)
        {
            samlArtifact = artifact;
        }

        /// <summary>
        /// Used for serialisation
        /// </summary>
        protected SamlArtifactException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public ISamlArtifact SamlArtifact
        {
            get
            {
                return samlArtifact;
            }
        }

        /// <summary>
        /// Used by the client when signature checking or cryptography fails during the request.
        /// </summary>
        public static SamlArtifactException SignatureVerificationFailed(ISamlArtifact artifact, Exception innerException)
        {
            return new SamlArtifactException("ArtifactResponse signing credentials do not correspond to artifact issuer identity. Artifact issuer: '{0}'.", innerException, artifact);
        }

        public static SamlArtifactException ResolutionRequestFailed(ISamlArtifact artifact, Exception innerException)
        {
            return new SamlArtifactException("Error when resolving artifact from '{0}'. See internal exception for details.", innerException, artifact);
        }

        public static SamlArtifactException ResolutionBadResponse(ISamlArtifact artifact)
        {
            return new SamlArtifactException("Empty or malformed SAML response message received from '{0}' as an artifact resolution result.", artifact);
        }

        public static SamlArtifactException ResolutionResponseVerificationFailed(ISamlArtifact artifact)
        {
            return new SamlArtifactException("Malformed ArtifactResponse message received when resolving SAML artifact '{0}' using claims provider trust '{1}'.", artifact);
        }
    }

    /// <summary>
    /// A SAML 1.1 SOAP client that posts resolve requests to remoteAddress.
    /// </summary>
    class SamlArtifactResolutionClient : SoapSamlClient<Protocols.Saml11.SamlMessage, Protocols.Saml11.SamlRequest, Protocols.Saml11.SamlResponse>
    {
        public SamlArtifactResolutionClient(string remoteAddress, SoapSamlBindingSerializer soapSamlBindingSerializer)
            : base(remoteAddress, soapSamlBindingSerializer)
        {
            Contract.Requires<ArgumentNullException>(remoteAddress != null, "remoteAddress");
            Contract.Requires<ArgumentNullException>(soapSamlBindingSerializer != null, "soapSamlBindingSerializer");
        }

        public Protocols.Saml11.SamlResponse ResolveArtifact(ISamlArtifact artifact, SigningCredentials signingCredentials)
        {
            Contract.Requires<ArgumentNullException>(artifact != null, "artifact");

            // Each request carries the single artifact in string form and is signed with the
            // credentials passed in.
            var samlRequest = new Protocols.Saml11.SamlRequest();
            samlRequest.AssertionArtifacts.Add(artifact.ToString());
            samlRequest.SigningCredentials = signingCredentials;

            Protocols.Saml11.SamlResponse response = null;
            try
            {
                response = ProcessRequest(samlRequest);
            }
            catch (System.Exception ex)
            {
                // Fatal exceptions pass through unchanged. Signature and cryptographic failures
                // map to SignatureVerificationFailed, and everything else maps to
                // ResolutionRequestFailed, with the original kept as the inner exception.
                if (Diagnostic.ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                if (ex is Microsoft.IdentityModel.Protocols.XmlSignature.SignatureVerificationFailedException || ex is System.Security.Cryptography.CryptographicException)
                {
                    throw SamlArtifactException.SignatureVerificationFailed(artifact, ex);
                }

                throw SamlArtifactException.ResolutionRequestFailed(artifact, ex);
            }

            // A response must exist, carry Success status and echo the request Id under ordinal
            // comparison.
            if (response == null || response.Status.StatusCode.Value != Protocols.Saml11.SamlConstants.StatusCodes.Success || String.CompareOrdinal(response.InResponseTo, samlRequest.Id) != 0)
            {
                throw SamlArtifactException.ResolutionResponseVerificationFailed(artifact);
            }

            // A response that passes those checks but holds no assertions still counts as a bad
            // response.
            if (response.Assertions.Count == 0)
            {
                throw SamlArtifactException.ResolutionBadResponse(artifact);
            }

            return response;
        }
    }

    [Serializable]
    class SamlArtifactResolutionServiceException : Exception
    {
        public SamlArtifactResolutionServiceException()
        {
        }

        public SamlArtifactResolutionServiceException(string message)
            : base(message)
        {
        }

        public SamlArtifactResolutionServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used for serialisation
        /// </summary>
        protected SamlArtifactResolutionServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public string InnerMessage
        {
            get
            {
                // Returns an empty string when there is no inner exception or its message is null.
                return InnerException == null ? String.Empty : InnerException.Message ?? String.Empty;
            }
        }
    }

    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    class SamlArtifactResolutionService : SoapSamlService<Protocols.Saml11.SamlMessage, Protocols.Saml11.SamlRequest, Protocols.Saml11.SamlResponse>
    {
        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        ArtifactResolutionServiceConfiguration configuration;
        
        public SamlArtifactResolutionService()
            : this(new ArtifactResolutionServiceConfiguration(true))
        {
        }

        public SamlArtifactResolutionService(ArtifactResolutionServiceConfiguration configuration)
            : this(configuration, new SoapSamlBindingSerializer(new Protocols.Saml11.SamlProtocolSerializer(configuration.SignatureTokenResolver, SamlUtil.CreateDefaultX509KeyInfoSerializer(null), TokenIssuerSection.Current.SecurityTokenService.SecurityTokenServiceConfiguration.SecurityTokenHandlerCollectionManager["OnBehalfOf"])))
        {
        }

        public SamlArtifactResolutionService(ArtifactResolutionServiceConfiguration configuration, SoapSamlBindingSerializer soapSamlBindingSerializer)
            : base(soapSamlBindingSerializer)
        {
            Contract.Requires<ArgumentNullException>(configuration != null, "configuration");
            Contract.Requires<ArgumentNullException>(soapSamlBindingSerializer != null, "soapSamlBindingSerializer");

            this.configuration = configuration;
        }

        public ArtifactResolutionServiceConfiguration ArtifactResolutionServiceConfiguration
        {
            get
            {
                return configuration;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Making exceptions sa SAML errors")]
        public override Protocols.Saml11.SamlResponse ProcessSamlRequest(Protocols.Saml11.SamlRequest samlRequest)
        {
            Contract.Requires<ArgumentNullException>(samlRequest != null, "request");

            var samlResponse = new Protocols.Saml11.SamlResponse(new Protocols.Saml11.SamlStatus(Protocols.Saml11.SamlStatusCode.Success));
            if (samlRequest != null)
            {
                samlResponse.InResponseTo = samlRequest.Id;
            }

            // Artifacts are handled in order. Example: if the first artifact is valid and the
            // second names another issuer, the first token is already removed from storage when
            // the exception abandons the response. An empty list yields Success with no
            // assertions.
            foreach (string artifact in samlRequest.AssertionArtifacts)
            {
                ISamlArtifact samlArtifact = SamlArtifact.LoadSamlArtifactFromString(artifact);

                if (samlArtifact.VerifyArtifact(configuration.IssuerName.OriginalString))
                {
                    IArtifactStorage artifactStorage = configuration.ArtifactStorage;
                    ArtifactStorageData δartifact = artifactStorage.EndGet(artifactStorage.BeginGet(samlArtifact.AssertionHandle, (AsyncCallback)null, null));
                    if (δartifact != null)
                    {
                        // Only SecurityTokenElement data is returned; stored data of any other
                        // type is skipped and left in storage.
                        var securityTokenElement = δartifact.Data as Microsoft.IdentityModel.Tokens.SecurityTokenElement;
                        if (securityTokenElement != null)
                        {
                            samlResponse.Assertions.Add(securityTokenElement);
                            artifactStorage.EndRemove(artifactStorage.BeginRemove(samlArtifact.AssertionHandle, (AsyncCallback)null, null));
                        }
                    }
                }
                else
                {
                    throw new SamlArtifactResolutionServiceException("Bad Issuer");
                }

            }

            samlResponse.SigningCredentials = configuration.SigningCredentials;
            return samlResponse;
        }

        /// <summary>
        /// Unlike the SAML 2 variant, this error reply sets no Issuer.
        /// </summary>
        protected override Protocols.Saml11.SamlResponse CreateErrorResponse(Protocols.Saml11.SamlRequest samlRequest)
        {
            var samlResponse = new Protocols.Saml11.SamlResponse(new Protocols.Saml11.SamlStatus(Protocols.Saml11.SamlStatusCode.Requester));
            if (samlRequest != null)
            {
                samlResponse.InResponseTo = samlRequest.Id;
            }

            return samlResponse;
        }
    }

    public class SamlArtifactResolutionServiceHost : ArtifactResolutionServiceHost
    {
        /// <summary>
        /// Hosts the SAML 1.1 service type at the given base addresses through
        /// ArtifactResolutionServiceHost.
        /// </summary>
        public SamlArtifactResolutionServiceHost(params Uri[] baseAddresses)
            : base(typeof(SamlArtifactResolutionService), baseAddresses)
        {
        }
    }

    public class SamlArtifactResolutionServiceHostFactory : ServiceHostFactory
    {
        public SamlArtifactResolutionServiceHostFactory()
            : base()
        {
        }

        /// <summary>
        /// The constructor string is ignored; each call creates a new host for the SAML 1.1
        /// service.
        /// </summary>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            return new SamlArtifactResolutionServiceHost(baseAddresses);
        }
    }
}
