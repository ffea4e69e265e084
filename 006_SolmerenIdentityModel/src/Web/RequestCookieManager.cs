/*
 * Keeps an incoming protocol message in one fixed-name cookie using the container's own encoding,
 * and on Load decodes it against the protocols configured for the current issuer. An empty or
 * missing cookie gives null; decoding errors propagate to the caller.
 */
using System;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Protocols;

namespace Solmeren.IdentityModel.Web
{
    internal class RequestCookieManager : CookieManager
    {
        private const string CookieName = "ABCSTSReq";

        public void Delete()
        {
            Delete(CookieName);
        }

        public HttpRequestContainer Load()
        {
            string cookie = Load(CookieName);
            if (!string.IsNullOrEmpty(cookie))
            {
                var serviceState = TokenIssuerSection.Current;

                return HttpRequestContainer.DecodeMessage(cookie, serviceState.Protocols);
            }
            return null;
        }

        public void Save(HttpRequestContainer incomingContainer)
        {
            if (incomingContainer == null) throw new ArgumentNullException("incomingContainer");

            Save(CookieName, incomingContainer.EncodeMessage());
        }
    }
}
