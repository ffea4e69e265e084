/*
 * Serves home realm discovery as JSON or JSONP. It checks the request and the target relying party
 * against the issuer configuration, then lists the identity providers offered for that realm. Each
 * entry has a login URL, an optional image URL and, for WS-Federation, a shared logout URL. The
 * request passes a fixed chain of checks, each failing with HTTP 400 (or 404 when the discovery
 * endpoint is missing or disabled), before any output is written. Login URLs are built one of two
 * ways: with an encoded sign-in context when the configuration enables it and the request version
 * is at least 1.0, or otherwise as WS-Federation sign-in URLs carrying a home realm. Subclasses
 * can replace the provider source and see the final list before it is serialized.
 */
namespace Solmeren.IdentityModel.Service.HomeRealmDiscovery
{
    #region using directives
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Solmeren.IdentityModel.Common;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Protocols;
    using Solmeren.IdentityModel.Protocols.HomeRealmDiscovery;
    using Solmeren.IdentityModel.Protocols.WSFederation;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Diagnostics;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using System.Runtime.Serialization.Json;
    using System.Web;
    using System.Diagnostics.Contracts;
    using System.Web.Hosting;
    using Solmeren.IdentityModel.Service;
    using Solmeren.IdentityModel.Web;
    #endregion

    public class HomeRealmDiscoveryHandler : IHttpHandler
    {
        /// <summary>
        /// The handler keeps no instance fields, so one instance can serve many requests, which is
        /// what returning true here permits.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var issuerConfig = TokenIssuerSection.Current;

            // The discovery endpoint is looked up under a fixed service name and binding; its
            // absolute URI later supplies the scheme, host and port for image URLs.
            EndpointElement element = issuerConfig.Services.GetService("HomeRealmDiscovery", "wsfed12");
            if (element == null || !element.Enabled)
            {
                throw new HttpException(404, "Hoome Realm discovery not Allowed.");
            }

            HttpHomeRealmDiscoveryRequest requestMessage;
            try
            {
                // Reads the discovery request from the current HTTP request; a malformed message
                // is reported as a 400 instead of escaping as an unhandled error.
                requestMessage = new HttpHomeRealmDiscoveryMessageSerializer().ReadMessage<HttpHomeRealmDiscoveryRequest>();
            }
            catch (HttpMessageException ex)
            {
                throw new HttpException(400, "Invalid message", ex);
            }

            // Only versions 1.0 and 0.8 are accepted, and 0.8 requests never reach the
            // context-based branch below, which needs 1.0 or higher.
            if (requestMessage.Version != new Version(1, 0) && requestMessage.Version != new Version(0, 8))
            {
                throw new HttpException(400, "Invalid parameter 'version'");
            }

            // An empty or missing callback means plain JSON; a non-empty one must pass the
            // character check because it is written raw into the response ahead of the JSON.
            if (!string.IsNullOrEmpty(requestMessage.Callback) && !IsValidCallbackName(requestMessage.Callback))
            {
                throw new HttpException(400, "Invalid parameter 'callback'");
            }

            EndpointType endpointType;
            try
            {
                // The protocol string is mapped to an endpoint type; an unknown protocol surfaces
                // as ArgumentException and is reported as a 400 on the protocol parameter.
                endpointType = HomeRealmDiscoveryUtil.ProtocolToEndpointType(requestMessage.Protocol);
            }
            catch (ArgumentException)
            {
                throw new HttpException(400, "Invalid parameter 'protocol'");
            }

            // The issuer itself must have a provider configured for that endpoint type, a check
            // separate from the relying party's own protocol check further down.
            IProtocolProvider protocolProvider = issuerConfig.Protocols[endpointType];
            if (protocolProvider == null)
            {
                throw new HttpException(400, String.Format("STS does not support protocol '{0}'.", requestMessage.Protocol));
            }

            // verify if relying party is a valid
            if (!requestMessage.Realm.IsAbsoluteUri)
            {
                throw new HttpException(400, String.Format("Relying party bad identifier '{0}'", requestMessage.Realm));
            }

            // The relying party is looked up by the realm as given; a missing entry and a disabled
            // entry get the same 400.
            var rp = issuerConfig.RelyingPartyTrusts.GetItemByRealm(requestMessage.Realm);
            if (rp == null || !rp.Enabled)
            {
                throw new HttpException(400, String.Format("Relying party with identifier '{0}' was not found.", requestMessage.Realm));
            }

            // The relying party must list a passive endpoint of the requested type, so a realm
            // configured only for another protocol is rejected here.
            if (!rp.PassiveEndpoints.Cast<PassiveEndpointElement>().Any(x => x.EndpointType == endpointType))
            {
                throw new HttpException(400, String.Format("Relying party with identifier '{0}' does not support protocol '{1}'.", requestMessage.Realm, requestMessage.Protocol));
            }

            // Goes through the virtual hook, so a subclass can change which providers are listed.
            IEnumerable<IdentityProvider> identityProviders = GetIdentityProviders(requestMessage.Realm);

            Uri issuerUrl = issuerConfig.SecurityTokenService.PassiveEndpoint.AbsoluteUri;
            Uri issuerRealm = issuerConfig.IssuerUri;
            String basePath = element.AbsoluteUri.GetComponents(UriComponents.Scheme | UriComponents.UserInfo | UriComponents.Host | UriComponents.Port, UriFormat.UriEscaped);
            Uri logoutUrl = null;

            // build logout url for WS-Federation
            // this will be always use GET
            if (string.Equals(requestMessage.Protocol, "wsfederation", StringComparison.OrdinalIgnoreCase))
            {
                // The sign-out message targets the issuer's passive endpoint and carries the
                // request's reply address, so every listed provider shares this one logout URL;
                // for other protocols the logout URL stays null.
                var signOutMessage = new HttpWsFedSignOutRequestMessage(issuerConfig.SecurityTokenService.PassiveEndpoint.AbsoluteUri, HttpDeliveryMethods.VerbMask)
                {
                    Reply = requestMessage.ReplyTo
                };

                logoutUrl = new Uri(protocolProvider.MessageSerializer.GetRequestUrl(signOutMessage),
                            UriKind.Absolute);

            }

            // The context-based branch needs both the configuration flag and a request version of
            // at least 1.0; otherwise the WS-Federation-only branch below runs.
            if (issuerConfig.UseContextForIdpInitiatedSignOn && requestMessage.Version >= new Version(1, 0))
            {
                // The relying party's protocol, realm, reply address and context are packed into
                // one string that travels with each provider's sign-in request.
                string ctx = this.BuildIdpInitiatedContext(requestMessage.Protocol, requestMessage.Realm, requestMessage.ReplyTo, requestMessage.Context);

                Func<EndpointType, IdentityProvider, Uri> GetLoginUrl = delegate(EndpointType eptype, IdentityProvider idp)
                {
                    // Asks the configured protocols to build a sign-in request for this provider,
                    // with the issuer URI as realm and the issuer's passive endpoint as return
                    // address.
                    HttpRequestContainer requestContainer = issuerConfig.Protocols.BuildSignInRequest(eptype, idp, issuerRealm, issuerUrl, ctx);

                    IHttpProtocolMessage httpMessage = requestContainer.RequestMessage;
                    // Only a message that can be sent by GET is turned into a URL; any other
                    // returns null, and that provider is dropped from the list.
                    if ((httpMessage.HttpMethods & HttpDeliveryMethods.GetRequest) == HttpDeliveryMethods.GetRequest)
                    {
                        HttpMessageSerializer serializer = requestContainer.ProtocolProvider.MessageSerializer;
                        return new Uri(serializer.GetRequestUrl(httpMessage), UriKind.Absolute);
                    }
                    return null;
                };

                // build url for idp login
                var idpGraph = (from cp in identityProviders
                                select new HomeRealmDiscoveryGraph
                                {
                                    // Entries with a null login URL are filtered out after
                                    // projection, so the list can be shorter than the provider
                                    // list or empty; an empty image setting gives a null image
                                    // URL.
                                    Name = cp.DisplayName,
                                    LoginUrl = GetLoginUrl(endpointType, cp),
                                    ImageUrl = String.IsNullOrEmpty(cp.ImageUrl) ? null : new Uri(basePath + VirtualPathUtility.ToAbsolute(cp.ImageUrl)),
                                    LogoutUrl = logoutUrl
                                }).Where(g => g.LoginUrl != null).ToList();

                // Called with the final list before anything is written, so an override sees
                // exactly what the client receives.
                ExportHomeRealmDiscovery(idpGraph);

                context.Response.ContentEncoding = System.Text.Encoding.UTF8;

                // With a callback the output becomes JSONP, so callback "cb" gives cb([...]);
                // while without one the body is the bare JSON array.
                if (!string.IsNullOrEmpty(requestMessage.Callback))
                {
                    context.Response.ContentType = "application/javascript";
                    context.Response.Write(requestMessage.Callback + "(");
                }
                else
                {
                    context.Response.ContentType = "application/json";
                }

                // The serializer is built for the list type, so the body is a JSON array of graph
                // objects, empty when no provider qualifies.
                var jsonSerializer = new DataContractJsonSerializer(idpGraph.GetType());
                jsonSerializer.WriteObject(context.Response.OutputStream, idpGraph);

                if (!string.IsNullOrEmpty(requestMessage.Callback))
                {
                    context.Response.Write(");");
                }

                context.Response.Flush();

            }
            else
            {
                // build url for idp login
                Func<Uri, Uri> GetLoginUrl;

                // Without the context option only WS-Federation is handled, and any other protocol
                // that passed the earlier checks ends with a 400 here.
                if (string.Equals(requestMessage.Protocol, "wsfederation", StringComparison.OrdinalIgnoreCase))
                {
                    // One sign-in message carrying the issuer URL, realm, context and reply
                    // address is shared by all providers; only its home realm changes per
                    // provider.
                    var signInMessage = new HttpWsFedSignInRequestMessage(issuerUrl, requestMessage.Realm, HttpDeliveryMethods.VerbMask)
                    {
                        Context = requestMessage.Context,
                        Reply = requestMessage.ReplyTo
                    };

                    HttpMessageSerializer messageSerializer = protocolProvider.MessageSerializer;

                    GetLoginUrl = realm =>
                                      {
                                          // Setting HomeRealm on the shared message works because
                                          // the URL string is produced before the next provider's
                                          // call, and ToList runs the projection eagerly, one
                                          // provider at a time.
                                          signInMessage.HomeRealm = realm.AbsoluteUri;

                                          return new Uri(messageSerializer.GetRequestUrl(signInMessage), UriKind.Absolute);
                                      };
                }
                else
                {
                    throw new HttpException(400, String.Format("Home Realm Discovery does not support protocol '{0}'.", requestMessage.Protocol));
                }

                // There is no filter here, unlike the context branch, because every call returns a
                // URL, so each provider yields exactly one entry.
                var idpGraph = (from cp in identityProviders
                                select new HomeRealmDiscoveryGraph
                                {
                                    Name = cp.DisplayName,
                                    LoginUrl = GetLoginUrl(cp.Realm),
                                    ImageUrl = string.IsNullOrEmpty(cp.ImageUrl) ? null : new Uri(basePath + VirtualPathUtility.ToAbsolute(cp.ImageUrl)),
                                    LogoutUrl = logoutUrl
                                }).ToList();

                ExportHomeRealmDiscovery(idpGraph);

                context.Response.ContentEncoding = System.Text.Encoding.UTF8;

                if (!string.IsNullOrEmpty(requestMessage.Callback))
                {
                    context.Response.ContentType = "application/javascript";
                    context.Response.Write(requestMessage.Callback + "(");
                }
                else
                {
                    context.Response.ContentType = "application/json";
                }
                
                var jsonSerializer = new DataContractJsonSerializer(idpGraph.GetType());
                jsonSerializer.WriteObject(context.Response.OutputStream, idpGraph);

                if (!string.IsNullOrEmpty(requestMessage.Callback))
                {
                    context.Response.Write(");");
                }

                context.Response.Flush();
            }
        }

        /// <summary>
        /// Overridable to get Idenity Providers
        /// </summary>
        /// <param name="realm">The realm or relying party identifier</param>
        /// <returns>Colleaction of <see cref="IdentityProvider"/>.</returns>
        protected virtual IEnumerable<IdentityProvider> GetIdentityProviders(Uri realm)
        {
            return PassiveAuthentication.GetPassiveIdentityProviders(realm);
        }

        /// <summary>
        /// Overridable to save Identity Provider List
        /// </summary>
        /// <param name="hrd">The discovered identity provider entries.</param>
        protected virtual void ExportHomeRealmDiscovery(IEnumerable<HomeRealmDiscoveryGraph> hrd)
        {

        }

        /// <summary>
        /// Accepts only letters, digits, underscore, dollar and dot, so "jQuery1_2.done" passes
        /// while "alert(1)" fails at the parenthesis. char.IsLetterOrDigit also admits non-ASCII
        /// letters. An empty string returns true, but callers skip the check when the callback is
        /// empty.
        /// </summary>
        private static bool IsValidCallbackName(string callback)
        {
            foreach (char c in callback)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates the context parameter 
        /// </summary>
        /// <param name="protocol">Security token protocol.</param>
        /// <param name="realm">The realm.</param>
        /// <param name="replyTo">The replyto.</param>
        /// <param name="context">The context.</param>
        /// <returns>A string with context parameter.</returns>
        protected string BuildIdpInitiatedContext(string protocol, Uri realm, Uri replyTo, string context)
        {
            Contract.Requires(!String.IsNullOrEmpty(protocol));
            Contract.Requires(realm != null);
            Contract.Ensures(Contract.Result<string>() != null);

            // Parsing an empty string yields the collection type whose ToString URL-encodes keys
            // and values and joins them with &, which a plain NameValueCollection would not do.
            var ctxParams = HttpUtility.ParseQueryString(String.Empty);
            ctxParams["rm"] = realm.OriginalString;
            ctxParams["pr"] = protocol;

            if (context != null)
            {
                ctxParams["cx"] = context;
            }

            if (replyTo != null)
            {
                ctxParams["ry"] = replyTo.AbsoluteUri;
            }

            // build url for login
            string ctx = ctxParams.ToString();

            return ctx;
        }

    }
}
