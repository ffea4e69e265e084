/*
 * Declares part of a serializer for WS-Federation HTTP messages. It holds a static list of the six
 * WS-Federation message classes it covers and a parameterless constructor that supplies default
 * collaborators.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    #region Namespaces

    using System;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Http.Bindings;
    using Solmeren.IdentityModel.Protocols.WSTrust;
    using Diagnostic;

    #endregion

    public partial class HttpWsFedMessageSerializer : HttpMessageSerializer
    {
        #region Constants and Fields

        /// <summary>
        /// One entry per message class: sign-in request and response, attribute, pseudonym,
        /// sign-out and sign-out cleanup; built once and shared by all instances.
        /// </summary>
        private static readonly Type[] MessageTypes = new Type[]
        {
            typeof(HttpWsFedSignInRequestMessage),
            typeof(HttpWsFedSignInResponseMessage),
            typeof(HttpWsFedAttributeRequestMessage),
            typeof(HttpWsFedPseudonymRequestMessage),
            typeof(HttpWsFedSignOutCleanupRequestMessage),
            typeof(HttpWsFedSignOutRequestMessage)
        };

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Chains to the two-argument constructor with a new WS-Trust serializer and the default
        /// resolution endpoint from SamlUtil, so callers need supply nothing.
        /// </summary>
        public HttpWsFedMessageSerializer()
            : this(new WSTrustProtocolSerializer(), SamlUtil.CreateDefaultResoulutionEndppoint())
        {
        }
        #endregion
    }
}
