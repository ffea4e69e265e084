using System;
using Solmeren.IdentityModel.Protocols.WSTrust.Trust;

namespace Solmeren.IdentityModel.Configuration
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    public class TrustEndpointElement : EndpointElement
    {
        public override Uri AbsoluteUri
        {
            get
            {
                TokenIssuerSection tokenIssuerSection = TokenIssuerSection.Current;
                Uri trustEndpointBaseUri = tokenIssuerSection.SecurityTokenService.TrustEndpoints.BaseAddress;

                if ( trustEndpointBaseUri != null )
                {
                    return TokenIssuerSection.Current.GetAbsoluteUri(
                        Mode, new Uri( trustEndpointBaseUri.OriginalString + Address.OriginalString, UriKind.Relative ) );
                }
                else
                {
                    return base.AbsoluteUri;
                }
            }
        }

        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override bool IsReadOnly()
        {
            return false;
        }
    }

}
