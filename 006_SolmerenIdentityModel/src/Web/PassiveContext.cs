/*
 * Gathers, once per HTTP request, what the token issuer needs to know about an incoming passive
 * sign-in: the decoded protocol message, the single sign-on token, the session cookies, and the
 * relying parties and identity provider recorded in the federation session. Current builds it on
 * first access and caches it in HttpContext.Items, so every later access in the same request sees
 * the same instance. EnsureCurrent does the work: it checks HTTPS, finds the message, then reads
 * cookies. The Is… and SignOnRequestContext properties ask the protocol provider stored with the
 * message, so they give false or null when no message was found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Web;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Web.Session;

using Microsoft.IdentityModel.Web;

namespace Solmeren.IdentityModel.Web
{
    public sealed class PassiveContext
    {
        /// <summary>
        /// Serves both as the HttpContext.Items key and as the request field name that SaveInPage
        /// writes and EnsureCurrent reads.
        /// </summary>
        private const string PassiveContextItemName = "__ABCREQ";

        private HttpRequestContainer incomingContainer;
        private SessionCollection sessions;
        private string singleSignOnToken;

        private ICollection<Uri> signedInRelyingPartyReplyUris;
        private Uri signedInIdentityProvider;

        /// <summary>
        /// Get the current passive context, or null if there isn't one.
        /// </summary>
        public static PassiveContext Current
        {
            get
            {
                HttpContext httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return null;
                }

                PassiveContext requestContext = null;
                requestContext = httpContext.Items[PassiveContextItemName] as PassiveContext;
                if (requestContext == null)
                {
                    requestContext = new PassiveContext();
                    // If EnsureCurrent throws, nothing is cached and the next access in the same
                    // request tries again.
                    requestContext.EnsureCurrent(httpContext);
                    httpContext.Items[PassiveContextItemName] = requestContext;
                }

                return requestContext;
            }
        }

        public IHttpProtocolMessage IncomingMessage
        {
            get { return incomingContainer != null ? incomingContainer.RequestMessage : null; }
        }

        public bool IsRequest
        {
            get
            {
                return incomingContainer != null &&
                       incomingContainer.ProtocolProvider.IsRequest(incomingContainer.RequestMessage);
            }
        }

        public bool IsResponse
        {
            get
            {
                return incomingContainer != null &&
                       incomingContainer.ProtocolProvider.IsResponse(incomingContainer.RequestMessage);
            }
        }

        public bool IsSignOut
        {
            get { return incomingContainer != null && incomingContainer.ProtocolProvider.IsSignOut(incomingContainer.RequestMessage); }
        }

        [Obsolete]
        public bool IsSamlLogout
        {
            get
            {
                var current = TokenIssuerSection.Current;
                var provider = current.Protocols[EndpointType.Saml2];

                // Uses the Saml2 provider from configuration rather than the provider stored with
                // the message, so a SAML sign-out can be reported even for a message read through
                // another provider.
                return IncomingMessage != null && provider != null && provider.IsSignOut(IncomingMessage);
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "SignOn", Justification = "SSO")]
        public string SingleSignOnToken
        {
            get { return singleSignOnToken; }
        }

        public SignOnRequestContext SignOnRequestContext
        {
            get
            {
                return incomingContainer != null ? incomingContainer.ProtocolProvider.RequestInfo(incomingContainer.RequestMessage) : null;
            }
        }

        [Obsolete("Use SignOnRequestContext property instead.")]
        public int? RequestRequiresFreshAuthentication
        {
            // SignOnRequestContext is null when no message was found, so this property and
            // HomeRealm throw a NullReferenceException in that case.
            get { return SignOnRequestContext.RequiresFreshAuthentication; }
        }

        [Obsolete("Use SignOnRequestContext property instead.")]
        public Uri HomeRealm
        {
            get { return SignOnRequestContext.HomeRealm; }
        }

        public Uri SignedInIdentityProvider
        {
            get { return signedInIdentityProvider; }
        }

        public ICollection<Uri> SignedInRelyingPartyReplyUris
        {
            get { return signedInRelyingPartyReplyUris; }
        }

        internal HttpRequestContainer IncomingContainer
        {
            get { return incomingContainer; }
            set { incomingContainer = value; }
        }

        internal SessionCollection Session
        {
            get
            {
                // Created on demand so callers get an empty collection when EnsureCurrent has not
                // set it; EnsureCurrent replaces it with the sessions read from cookies.
                if (sessions == null)
                {
                    sessions = new SessionCollection();
                }
                return sessions;
            }
        }

        internal void SaveInPage(System.Web.UI.Page page)
        {
            if (IsRequest)
            {
                // The encoded message goes into a hidden field under the same name EnsureCurrent
                // reads, so a postback from the page restores the message even when the original
                // query string is gone. Only requests are kept this way; responses and sign-outs
                // are not.
                string messageEncoded = incomingContainer.EncodeMessage();
                page.ClientScript.RegisterHiddenField(PassiveContextItemName, HttpUtil.HtmlEncode(messageEncoded));
            }
        }

        internal void EnsureCurrent(HttpContext context)
        {
            Contract.Requires(context != null);

            var serviceState = TokenIssuerSection.Current;
            if (serviceState.RequireSSL)
            {
                Contract.Assume(context.Request.Url.IsAbsoluteUri);

                // With RequireSSL set, a plain http request fails here before any message or
                // cookie is read.
                if (!string.Equals(context.Request.Url.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                {
                    throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidOperationException("The requires https. Access the page over an https connection."));
                }
            }

            var errorCollection = new Collection<Exception>();

            // The HttpRequest indexer looks in the query string, form, cookies and server
            // variables, so the field posted by SaveInPage is found here first.
            var messageEncoded = context.Request[PassiveContextItemName];
            if (messageEncoded != null)
            {
                try
                {
                    incomingContainer = HttpRequestContainer.DecodeMessage(HttpUtil.HtmlDecode(messageEncoded), serviceState.Protocols);
                }
                catch (Exception exception)
                {
                    errorCollection.Add(exception);
                }
            }

            // Reading the raw request is the fallback. Only HttpMessageException is collected
            // here; any other exception propagates out of Current.
            if (incomingContainer == null)
            {
                try
                {
                    incomingContainer = serviceState.Protocols.ReadIncomingMessage(new HttpRequestWrapper(context.Request));
                }
                catch (HttpMessageException exception)
                {
                    errorCollection.Add(exception);
                }
            }

            // A missing message is not an error: each collected exception is logged and the
            // context carries on with a null container.
            if (incomingContainer == null)
            {
                const string message = "Cannot get WSFederation/SAML message from HTTP query. The following errors occured when trying to parse incoming HTTP request";
                foreach (var exception in errorCollection)
                {
                    Diagnostic.DiagnosticTools.LogUtil.Write(message, exception);
                }
            }

            // SSO
            if (serviceState.SSOEnable)
            {
                // Skipped when SSO is disabled, which leaves SingleSignOnToken null.
                singleSignOnToken = PassiveAuthentication.ReadSingleSignOnCookies();
            }

            sessions = PassiveAuthentication.ReadSessionCookies();
            var passiveSession = sessions.Get<WSFederationSession>();

            // build up list of relying party reply uris
            signedInRelyingPartyReplyUris = new Collection<Uri>();
            if (passiveSession != null)
            {
                foreach (var participant in passiveSession.SessionParticipants)
                {
                    // Each participant adds its sign-out cleanup URI, and duplicates are kept.
                    signedInRelyingPartyReplyUris.Add(participant.SignOutCleanup);
                }
                signedInIdentityProvider = passiveSession.SignOutTarget;
            }
        }
    }
}
