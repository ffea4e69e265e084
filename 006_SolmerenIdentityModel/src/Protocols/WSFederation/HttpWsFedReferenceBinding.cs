/*
 * Resolves WS-Federation reference messages on the incoming path: when a message carries a pointer
 * but no inline data, the pointed-to document is fetched over HTTP or HTTPS and stored as the
 * message's data. Outgoing messages pass through unchanged.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    #region Namespaces

    using System;
    using System.Diagnostics.Contracts;
    using System.Net;
    using Solmeren.IdentityModel.Http;

    #endregion

    /// <summary>
    /// Implementation of <see href="http://docs.oasis-open.org/wsfed/federation/200706/wsfed-1.2-spec-os.pdf">WS-Federation 1.2 - Profiles</see>
    /// </summary>
    internal class HttpWsFedReferenceBinding : IHttpBinding
    {
        #region Public Methods

        public void ProcessIncomingMessage(IHttpProtocolMessage message)
        {
            Contract.Requires<ArgumentNullException>(message != null, "message");

            var refMessage = message as IHttpWsFedReferenceMessage;
            // Messages of any other type are left untouched.
            if (refMessage != null)
            {
                // Inline data wins: a fetch happens only when a pointer exists and Data is null or
                // empty, so populated data is never overwritten.
                if (refMessage.DataPtr != null && string.IsNullOrEmpty(refMessage.Data))
                {
                    refMessage.Data = this.GetReferencedRequest(refMessage.DataPtr);
                }
            }
        }

        public void ProcessOutgoingMessage(IHttpProtocolMessage message)
        {
            // Beyond the null check nothing is done to outgoing messages.
            Contract.Requires<ArgumentNullException>(message != null, "message");
        }

        protected virtual string GetReferencedRequest(Uri wreqptr)
        {
            Contract.Requires<ArgumentNullException>(wreqptr != null, "wreqptr");
            Contract.Requires<ArgumentException>(wreqptr.IsAbsoluteUri, "wreqptr");

            // The pointer names a document that an HTTP GET fetches; any other scheme is refused.
            if (wreqptr.Scheme != Uri.UriSchemeHttps && wreqptr.Scheme != Uri.UriSchemeHttp)
            {
                throw new InvalidOperationException("Reference Uri is not safe.");
            }

            // Download the external token if not present in the message
            using (WebClient client = new WebClient())
            {
                // Network or HTTP failures are thrown by DownloadString and propagate out of
                // ProcessIncomingMessage.
                string data = client.DownloadString(wreqptr);
                return data;
            }
        }

        #endregion
    }
}
