/*
 * Resolves a SAML 2.0 artifact by sending a signed ArtifactResolve through the SOAP client base
 * and checking the reply before handing it back. ResolveArtifact builds the request, sends it with
 * ProcessRequest, and turns transport and signature failures into SamlArtifactException kinds. It
 * then verifies the response's status, issuer and correlation, and passes the outer signing
 * credentials down to the inner SAML message.
 */
namespace Solmeren.IdentityModel.Service.ArtifactResolutionService
{
    using System;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Security;
    using Microsoft.IdentityModel.Protocols.XmlSignature;
    using Microsoft.IdentityModel;
    using Microsoft.IdentityModel.Tokens.Saml2;

    /// <summary>
    /// Sends and receives ArtificatResolution messages using SAML 2.0
    /// </summary>
    internal class Saml2ArtifactResolutionClient : SoapSamlClient<Saml2Message, Saml2ArtifactResolve, Saml2ArtifactResponse>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="remoteAddress">The remote address</param>
        /// <param name="soapSerializer">The soap serializer</param>
        public Saml2ArtifactResolutionClient(string remoteAddress, ISoapSamlSeriailzer<Saml2Message> soapSerializer)
            : base(remoteAddress, soapSerializer)
        {
            // The base constructor runs before these checks, so it receives the arguments before
            // any null is rejected.
            RuntimeFailureMethods.Requires<ArgumentNullException>(remoteAddress != null, "remoteAddress", "remoteAddress != null");
            RuntimeFailureMethods.Requires<ArgumentNullException>(soapSerializer != null, "soapSerializer", "soapSerializer != null");
        }

        /// <summary>
        /// Preforms the protocol operation 
        /// </summary>
        /// <param name="artifact">The artifact.</param>
        /// <param name="signingCredentials">The signing credentials.</param>
        /// <returns>The ArtifactResponse associated with an ArtifactResolveRequest.</returns>
        public virtual Saml2ArtifactResponse ResolveArtifact(ISamlArtifact artifact, SigningCredentials signingCredentials)
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>(artifact != null, "artifact", "artifact != null");

            // The artifact's string form is the only request payload; the issuer always comes from
            // the current TokenIssuerSection, never from the caller.
            Saml2ArtifactResolve artifactResolve = new Saml2ArtifactResolve(artifact.ToString());
            artifactResolve.Issuer = new Saml2NameIdentifier(TokenIssuerSection.Current.IssuerUri.OriginalString);
            artifactResolve.SigningCredentials = signingCredentials;
            Saml2ArtifactResponse artifactResponse = null;

            try
            {
                artifactResponse = this.ProcessRequest(artifactResolve);
            }
            catch (Exception ex)
            {
                // Fatal exceptions pass through unchanged; signature and cryptographic failures
                // get their own exception kind, distinct from every other request failure.
                if (Diagnostic.ExceptionUtility.IsFatal(ex))
                {
                    throw;
                }

                if (ex is SignatureVerificationFailedException || ex is CryptographicException)
                {
                    throw SamlArtifactException.SignatureVerificationFailed(artifact, ex);
                }

                throw SamlArtifactException.ResolutionRequestFailed(artifact, ex);
            }

            // The null test comes first so the short-circuiting || never dereferences a missing
            // response; a reply is kept only with Success status, an issuer the artifact itself
            // verifies, and an InResponseTo equal to this request's Id, compared ordinally.
            if ((artifactResponse == null)
                || (artifactResponse.Status.StatusCode.Value != Saml2Constants.StatusCodes.Success)
                || (!artifact.VerifyArtifact(artifactResponse.Issuer.Value))
                || (!string.Equals(artifactResponse.InResponseTo.Value, artifactResolve.Id.Value, StringComparison.Ordinal))
                )
            {
                throw SamlArtifactException.ResolutionResponseVerificationFailed(artifact);
            }

            // An envelope that passed verification but carries no inner SAML message is reported
            // as a separate, bad-response error.
            if (artifactResponse.Response == null || artifactResponse.Response.SamlMessage == null)
            {
                throw SamlArtifactException.ResolutionBadResponse(artifact);
            }

            // work around to take signing credentials down to the relying party processing which is old
            if ((artifactResponse.SigningCredentials != null) && (artifactResponse.Response.SamlMessage.SigningCredentials == null))
            {
                // Copies the envelope's credentials only when the inner message has none, so
                // credentials already on the inner message are never overwritten.
                artifactResponse.Response.SamlMessage.SigningCredentials = artifactResponse.SigningCredentials;
            }

            return artifactResponse;
        }
    }
}
