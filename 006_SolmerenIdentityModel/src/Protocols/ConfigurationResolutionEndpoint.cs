/*
 * Resolves a SAML artifact to the artifact resolution endpoint URL of the configured partner that
 * issued it. Find branches on the artifact's runtime type and the requested endpoint type. It
 * locates a trust relationship either by realm, taken from a SamlArtifact2's SourceLocation, or by
 * the 20-byte source id of a SamlArtifact1, 3 or 4, through FindByRealm or FindBySourceId. Both
 * helpers search claims provider trusts and then relying party trusts, as the lookupType flags
 * allow. Find then takes the first passive endpoint of the requested type and returns its artifact
 * resolution location, or for WsFed its plain location; otherwise it throws.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Util;
using System.Web.SessionState;
using System.Diagnostics.Contracts;
using System.Linq;

using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Configuration;

namespace Solmeren.IdentityModel.Protocols
{
    class ConfigurationResolutionEndpoint : IResolutionEndpoint
    {
        /// <summary>
        /// Holds both trust collections the lookups search; the constructor contract rejects null.
        /// </summary>
        TokenIssuerSection tokenIssuerConfiguration;
        /// <summary>
        /// Bit flags choosing which trust collections are searched; with neither flag set, every
        /// lookup returns null and Find throws "Artifact not resolved."
        /// </summary>
        LookupType lookupType;

        public ConfigurationResolutionEndpoint(TokenIssuerSection tokenIssuerConfiguration, LookupType lookupType)
        {
            Contract.Requires<ArgumentNullException>(tokenIssuerConfiguration != null);

            this.tokenIssuerConfiguration = tokenIssuerConfiguration;
            this.lookupType = lookupType;
        }

        /// <summary>
        /// Changing this affects only later Find calls, because the helpers read the field on each
        /// call.
        /// </summary>
        protected LookupType LookupType
        {
            get
            {
                return lookupType;
            }

            set
            {
                lookupType = value;
            }
        }

        /// <summary>
        /// Find a URL from the SamlArtifact
        /// </summary>
        /// <param name="samlArtifact">the artifact of interest</param>
        /// <param name="endpointType">the type of endpoint</param>
        /// <returns>the URL of the endpoint</returns>
        public Uri Find(ISamlArtifact samlArtifact, EndpointType endpointType)
        {
            Contract.Requires<ArgumentNullException>(samlArtifact != null, "samlArtifact");
            Contract.Ensures(Contract.Result<Uri>() != null);

            TrustRelationshipElement trustRelationship = null;
            // A SamlArtifact2 is resolved only for Saml or WsFed endpoints. If its SourceLocation
            // does not parse as an absolute URI, the trust stays null and Find fails below.
            var artifact2 = samlArtifact as SamlArtifact2;
            if (artifact2 != null)
            {
                if (endpointType == EndpointType.Saml || endpointType == EndpointType.WsFed)
                {
                    Uri realm = null;
                    if (Uri.TryCreate(artifact2.SourceLocation, UriKind.Absolute, out realm))
                    {
                        trustRelationship = this.FindByRealm(realm);
                    }
                }
            }
            else
            {
                var artifact1 = samlArtifact as SamlArtifact1;
                if (artifact1 != null)
                {
                    if (endpointType == EndpointType.Saml || endpointType == EndpointType.WsFed)
                    {
                        trustRelationship = this.FindBySourceId(artifact1.SourceId);
                    }
                }
                else
                {
                    var artifact4 = samlArtifact as SamlArtifact4;
                    if (artifact4 != null)
                    {
                        // A SamlArtifact4 is resolved only for Saml2 or Eidas endpoints; for any
                        // other type the trust stays null.
                        if (endpointType == EndpointType.Saml2 || endpointType == EndpointType.Eidas)
                        {
                            trustRelationship = this.FindBySourceId(artifact4.SourceId);
                        }
                    }
                    else
                    {
                        var artifact3 = samlArtifact as SamlArtifact3;
                        if (artifact3 != null)
                        {
                            // A SamlArtifact3 is looked up for any endpoint type.
                            trustRelationship = this.FindBySourceId(artifact3.SourceId);
                        }
                        else
                        {
                            throw new NotSupportedException(String.Format("Artifact type '{0}' not supported.", samlArtifact.GetType()));
                        }
                    }
                }
            }

            if (trustRelationship == null)
            {
                throw new InvalidOperationException("Artifact not resolved.");
            }

            // Only the first endpoint whose EndpointType matches is used, and any later duplicates
            // are ignored.
            var endPointElement = trustRelationship.PassiveEndpoints.Cast<PassiveEndpointElement>().FirstOrDefault(e => e.EndpointType == endpointType);
            if (endPointElement != null)
            {
                // An explicit resolution service location takes precedence. Only WsFed may fall
                // back to the endpoint's own Location.
                if (endPointElement.ArtifactResolutionService != null && endPointElement.ArtifactResolutionService.Location != null)
                {
                    return endPointElement.ArtifactResolutionService.Location;
                }

                if (endpointType == EndpointType.WsFed)
                {
                    return endPointElement.Location;
                }
            }

            // Reached when the partner has no endpoint of this type, or when a non-WsFed endpoint
            // lacks a resolution location.
            throw new InvalidOperationException(String.Format("For the partner '{0}' protocol '{1}' element 'artifactResolutionService' unknown attribute 'location'", trustRelationship.Realm, endpointType));
        }

        TrustRelationshipElement FindByRealm(Uri realm)
        {
            Contract.Requires<ArgumentNullException>(realm != null, "realm");
            Contract.Requires<ArgumentException>(realm.IsAbsoluteUri, "realm");

            TrustRelationshipElement trustRelationship = null;

            // Claims provider trusts are searched first. Example: with both flags set and the
            // realm present in both collections, the claims provider entry is returned and relying
            // party trusts are never searched.
            if ((this.lookupType & Configuration.LookupType.ClaimsProvider) == Configuration.LookupType.ClaimsProvider)
            {
                trustRelationship = tokenIssuerConfiguration.ClaimsProviderTrusts.GetItemByRealm(realm);
            }

            if (trustRelationship == null && (this.lookupType & Configuration.LookupType.RealyingParty) == Configuration.LookupType.RealyingParty)
            {
                trustRelationship = tokenIssuerConfiguration.RelyingPartyTrusts.GetItemByRealm(realm);
            }

            return trustRelationship;
        }

        TrustRelationshipElement FindBySourceId(byte[] sourceId)
        {
            Contract.Requires(sourceId != null, "sourceId");
            // The source id must be exactly 20 bytes; the realm path never reaches this check.
            Contract.Requires(sourceId.Length == 20, "sourceId");

            TrustRelationshipElement trustRelationship = null;

            if ((this.lookupType & Configuration.LookupType.ClaimsProvider) == Configuration.LookupType.ClaimsProvider)
            {
                trustRelationship = tokenIssuerConfiguration.ClaimsProviderTrusts.GetItemBySourceId(sourceId);
            }

            if (trustRelationship == null && (this.lookupType & Configuration.LookupType.RealyingParty) == Configuration.LookupType.RealyingParty)
            {
                trustRelationship = tokenIssuerConfiguration.RelyingPartyTrusts.GetItemBySourceId(sourceId);
            }

            return trustRelationship;
        }
    }
}
