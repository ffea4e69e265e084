// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the event argument classes the relying-party modules
// and the sign-in control raise.
namespace Microsoft.IdentityModel.Web
{
    using System;
    using System.ComponentModel;
    using System.IdentityModel.Tokens;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Protocols.WSFederation;
    using Microsoft.IdentityModel.Tokens;

    public class AuthorizationFailedEventArgs : EventArgs
    {
        public bool RedirectToIdentityProvider { get; set; }
    }

    public class ErrorEventArgs : CancelEventArgs
    {
        public ErrorEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class RedirectingToIdentityProviderEventArgs : CancelEventArgs
    {
        public RedirectingToIdentityProviderEventArgs(SignInRequestMessage signInRequestMessage)
        {
            if (signInRequestMessage == null) throw new ArgumentNullException("signInRequestMessage");
            this.SignInRequestMessage = signInRequestMessage;
        }

        public SignInRequestMessage SignInRequestMessage { get; set; }
    }

    public class SecurityTokenReceivedEventArgs : CancelEventArgs
    {
        public SecurityTokenReceivedEventArgs(SecurityToken securityToken, string signInContext)
        {
            if (securityToken == null) throw new ArgumentNullException("securityToken");
            this.SecurityToken = securityToken;
            this.SignInContext = signInContext;
        }

        public SecurityToken SecurityToken { get; set; }
        public string SignInContext { get; private set; }
    }

    public class SecurityTokenValidatedEventArgs : CancelEventArgs
    {
        public SecurityTokenValidatedEventArgs(IClaimsPrincipal claimsPrincipal)
        {
            if (claimsPrincipal == null) throw new ArgumentNullException("claimsPrincipal");
            this.ClaimsPrincipal = claimsPrincipal;
        }

        public IClaimsPrincipal ClaimsPrincipal { get; set; }
    }

    public class SessionSecurityTokenCreatedEventArgs : EventArgs
    {
        public SessionSecurityTokenCreatedEventArgs(SessionSecurityToken sessionToken)
        {
            if (sessionToken == null) throw new ArgumentNullException("sessionToken");
            this.SessionToken = sessionToken;
        }

        public SessionSecurityToken SessionToken { get; set; }
        public bool WriteSessionCookie { get; set; }
    }

    public class SigningOutEventArgs : EventArgs
    {
        public SigningOutEventArgs(bool isIPInitiated)
        {
            this.IsIPInitiated = isIPInitiated;
        }

        public bool IsIPInitiated { get; private set; }
    }
}
