/*
 * Builds the claims identity that a security token service issues, from an incoming principal and
 * from attribute stores set up in TokenIssuerSection.Current. GetClaims needs the principal to
 * carry a name identifier claim of the configured type. It then merges the principal's
 * pass-through claims with new authentication, name identifier and store-queried claims.
 * GetDisplayClaims lists the published claim types from the same configuration, and
 * GetNameIdentifiers reports one supported format. No state is kept between calls; each call reads
 * the current configuration section again.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Engine;
    using Solmeren.IdentityModel.Engine.AttributeStore;
    using Solmeren.IdentityModel.Extensions;
    using Solmeren.IdentityModel.Protocols.Saml11;
    using Diagnostic;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSIdentity;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.SecurityTokenService;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Sample implementation of a claims provider
    /// </summary>
    public class AspNetClaimsProvider : ClaimsProviderBase
    {
        /// <summary>
        /// Initializes an instance of <see cref="AspNetClaimsProvider" />.
        /// </summary>
        public AspNetClaimsProvider()
        {
        }

        /// <summary>
        /// Gets the claims.
        /// </summary>
        /// <returns>A claims set.</returns>
        public override IClaimsIdentity GetClaims(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope)
        {
            Contract.Requires<ArgumentNullException>(principal != null, "principal");
            Contract.Requires(principal.Identities != null);
            Contract.Ensures(Contract.Result<IClaimsIdentity>() != null);

            // Both collections come from the same configuration section: the stores give runtime
            // query objects, and the claim descriptions say which store and parameter produce each
            // claim type.
            AttributeStoreCollection attributeStoresCollection = TokenIssuerSection.Current.AttributeStore.AttrbuteStores;
            ClaimDescriptionCollection definedClaimDescription = TokenIssuerSection.Current.AttributeStore.ClaimDescriptions;

            // Claim types are matched case-insensitively when looking up the authentication method
            // and the name identifier.
            Func<Claim, string, bool> match = (Claim c, string t) => c.ClaimType.Equals(t, StringComparison.OrdinalIgnoreCase);

            // Only the first matching claim is used; if the principal has none, the unspecified
            // authentication method URI is used instead.
            Claim authenticationMethodClaim = principal.FindAll(c => match(c, ClaimTypes.AuthenticationMethod)).FirstOrDefault();
            string authentitacionMethod = authenticationMethodClaim != null ? authenticationMethodClaim.Value : "http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/unspecified";
            Claim nameIdentifierClaim = principal.FindAll(c => match(c, definedClaimDescription.NameIdentifierType.AbsoluteUri)).FirstOrDefault();

            if (nameIdentifierClaim == null)
            {
                // Without the name identifier there is no key for the attribute store queries, so
                // the request fails here.
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidOperationException("No found name Identifier."));
            }

            string nameIdentifier = nameIdentifierClaim.Value;
            List<Claim> claims = new List<Claim>();
            claims.Add(new Claim(ClaimTypes.AuthenticationMethod, authentitacionMethod));

            // Add authentication instant.
            string dateType = "http://www.w3.org/2001/XMLSchema#dateTime";
            // The instant is the current UTC time with milliseconds, typed as an XML Schema
            // dateTime.
            claims.Add(new Claim(ClaimTypes.AuthenticationInstant, XmlConvert.ToString(DateTime.UtcNow, "yyyy-MM-ddTHH:mm:ss.fffZ"), dateType));

            // The claims added here (authentication method and instant, name identifier, the attribute
            // stores' claims) are not copied from the principal, which holds them when it comes from an
            // earlier token or the sign-in page.
            foreach (Claim claim in principal.FindAll(claim => claim.ClaimType != ClaimTypes.AuthenticationMethod && claim.ClaimType != ClaimTypes.AuthenticationInstant && claim.ClaimType != ClaimTypes.NameIdentifier && definedClaimDescription[claim.ClaimType] == null))
            {
                claims.Add(claim);
            }

            // Add NameIdentifier claim.
            Claim nameIdClaim = new Claim(ClaimTypes.NameIdentifier, nameIdentifier);
            // The format property comes from configuration, so downstream token writers can emit
            // the configured name identifier format.
            nameIdClaim.Properties.Add("http://schemas.xmlsoap.org/ws/2005/05/identity/claimproperties/format", definedClaimDescription.NameIdentifierFormat.AbsoluteUri);
            claims.Add(nameIdClaim);

            // Add attributesStores claims.
            var tada = definedClaimDescription.Cast<ClaimDescriptionElement>().GroupBy(g => g.AttributeStore);
            foreach (IGrouping<string, ClaimDescriptionElement> key in tada)
            {
                // Store names match case-insensitively; a group whose store is not configured is
                // skipped and adds no claims.
                AttributeStoreElement  attributeStoreElement = attributeStoresCollection.Cast<AttributeStoreElement>().FirstOrDefault(a => string.Equals(a.Name, key.Key, StringComparison.OrdinalIgnoreCase));
                if (attributeStoreElement != null)
                {

                    IAttributeStore attributeStore = attributeStoreElement.GetRuntimeObject();

                    List<string> parameters = new List<string>();
                    parameters.Add(nameIdentifier);
                    // The parameters are the name identifier followed by each description's
                    // Parameter, in group order. For example, a group with (email, @mail) and
                    // (role, @role) for user u1 sends ["u1", "@mail", "@role"].
                    parameters.AddRange(key.Select(c => c.Parameter));
                    // The asynchronous query is completed at once by passing its result straight
                    // to EndExecuteQuery, so the call blocks until the store answers.
                    string[][] result = attributeStore.EndExecuteQuery(attributeStore.BeginExecuteQuery(null, parameters.ToArray(), null, null));

                    if (result.Length != 0)
                    {
                        int i = 0;
                        // Row i of the result holds the values for the i-th claim type of the
                        // group, in the same order as the parameters. With [["a@x"], ["admin",
                        // "user"]] the claims are email=a@x, role=admin and role=user.
                        foreach (string ctype in key.Select(c => c.Type))
                        {
                            // A null row adds no claims but still moves the index on, so later
                            // types stay aligned.
                            if (result[i] != null)
                            {
                                foreach (string attr in result[i])
                                {
                                    claims.Add(new Claim(ctype.ToString(), attr));
                                }
                            }
                            ++i;
                        }
                    }
                }
            }

            var toBeReturned = new ClaimsIdentity(claims);
            return toBeReturned;
        }

        /// <summary>
        /// View <see cref="ClaimsProviderBase.GetDisplayClaims" />.
        /// </summary>
        public override ReadOnlyCollection<DisplayClaim> GetDisplayClaims()
        {
            Contract.Ensures(Contract.Result<ReadOnlyCollection<DisplayClaim>>() != null);
            List<DisplayClaim> displayClaims = new List<DisplayClaim>();
            ClaimDescriptionCollection cdc = TokenIssuerSection.Current.AttributeStore.ClaimDescriptions;
            DisplayClaim displayClaim;
            foreach (ClaimDescriptionElement claimDescription in cdc)
            {
                // Only descriptions marked Publish are listed, in configuration order.
                if (claimDescription.Publish)
                {
                    displayClaim = DisplayClaim.CreateDisplayClaimFromClaimType(claimDescription.Type.ToString());
                    displayClaims.Add(displayClaim);
                }
            }

            ReadOnlyCollection<DisplayClaim> toBeReturned = new ReadOnlyCollection<DisplayClaim>(displayClaims);
            return toBeReturned;
        }

        /// <summary>
        /// View <see cref="ClaimsProviderBase.GetDisplayToken" />.
        /// </summary>
        public override DisplayToken GetDisplayToken(string requestedDisplayTokenLanguage, IClaimsIdentity subject)
        {
            Contract.Requires<ArgumentNullException>(subject != null, "subject");
            Contract.Requires<ArgumentException>(subject.Claims != null, "subject");

            // The contracts run first, so a null subject or claims collection fails there, before
            // the NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// View <see cref="ClaimsProviderBase.GetNameIdentifiers" />.
        /// </summary>
        public override ReadOnlyCollection<Uri> GetNameIdentifiers()
        {
            Contract.Ensures(Contract.Result<ReadOnlyCollection<Uri>>() != null);
            // One format, SAML unspecified, is reported; it does not read the configured
            // NameIdentifierFormat that GetClaims attaches.
            ReadOnlyCollection<Uri> result = new ReadOnlyCollection<Uri>(new Uri[] { SamlConstants.NameIdentifierFormats.Unspecified });

            return result;
        }
    }
}
