namespace Solmeren.IdentityModel.Protocols
{
    /// <summary>
    /// Identifies an endpoint to use. This enum needs to remain synchronized with the Binding constants.
    /// </summary>
    public enum EndpointType
    {
        /// <summary>
        /// WS-Federation Passive Requestor.
        /// </summary>
        WsFed = 0,
        /// <summary>
        /// SAMLP endpoint.
        /// </summary>
        Saml = 1,
        /// <summary>
        /// SAML2P endpoint.
        /// </summary>
        Saml2 = 2,
        /// <summary>
        /// JsNotify endpoint.
        /// </summary>
        JsNotify = 3,
        /// <summary>
        /// STORK endpoint.
        /// </summary>
        Stork = 4,
        /// <summary>
        /// EIDAS endpoint.
        /// </summary>
        Eidas = 5,
        /// <summary>
        /// OAUTH2 endpoint.
        /// </summary>
        OAuth2 = 6,
    }
}
