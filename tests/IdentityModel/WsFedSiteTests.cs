using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Service.SecurityTokenService;
using Xunit;
using Scope = Microsoft.IdentityModel.SecurityTokenService.Scope;
using TokenService = Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// WS-Federation passive sign-in and sign-out, single sign-on, the Reference service and home
    /// realm discovery through the running identity provider site (examples/IdentityProviderSite).
    /// </summary>
    public class WsFedSiteTests
    {
        private const string PostRealm = "https://127.0.0.1/rp/";
        private const string ArtifactRealm = "https://127.0.0.1/rp-artifact/";
        private const string SingleSignOnProbe = "STS/SingleSignOn.ashx";

        [Fact]
        public void SignInReturnsTheSignedTokenOfTheUserAndSingleSignOnSkipsTheForm()
        {
            var client = new SiteClient();
            Assert.Equal("false", client.Get(SingleSignOnProbe).Body);

            var wrong = client.Submit(client.Get(SignInAddress(PostRealm)), Credentials("alice", "wrong"));
            Assert.Contains("Unknown user or wrong password.", wrong.Body);
            Assert.True(wrong.Fields.ContainsKey("Password"));

            AssertTokenPostedFor("alice", client.Submit(wrong, Credentials("alice", "alice-password")));
            Assert.Equal("true", client.Get(SingleSignOnProbe).Body);

            // The single sign-on cookie answers the second sign-in without the form.
            AssertTokenPostedFor("alice", client.Get(SignInAddress(PostRealm)));
        }

        [Fact]
        public void TheArtifactRelyingPartyResolvesItsSignedPointer()
        {
            var client = new SiteClient();
            var reply = SignIn(client, ArtifactRealm, "bob");
            Assert.Equal(HttpStatusCode.Found, reply.Status);
            Assert.Equal(ArtifactRealm + "wsfed", reply.Location.GetLeftPart(UriPartial.Path));
            var pointer = HttpUtility.ParseQueryString(reply.Location.Query)["wresultptr"];
            var artifact = Convert.FromBase64String(HttpUtility.ParseQueryString(new Uri(pointer).Query)["art"]);
            Func<string, SiteClient.Page> resolve = signer => client.Get(pointer + "&wtrealm=" + Uri.EscapeDataString(ArtifactRealm)
                + (signer == null ? string.Empty : "&wsign=" + Uri.EscapeDataString(Convert.ToBase64String(Sign(artifact, signer)))));

            Assert.Contains("request must be signed", resolve(null).Body);
            var foreign = resolve("signing");
            Assert.Equal(HttpStatusCode.BadRequest, foreign.Status);
            Assert.Contains("Invalid signature", foreign.Body);

            var response = resolve("rp-artifact");
            Assert.Equal(HttpStatusCode.OK, response.Status);
            Assert.Equal("bob", SignedAssertionName(response.Body));
            Assert.Equal(HttpStatusCode.OK, client.Get("FederationMetadata/2007-06/FederationMetadata.xml").Status);
        }

        [Fact]
        public void SignOutCleansUpTheOtherRelyingPartiesAndRedirectsToTheReply()
        {
            var client = new SiteClient();
            const string Reply = PostRealm + "wsfed";
            var signOut = "sts/wsfed?wa=wsignout1.0&wreply=" + Uri.EscapeDataString(Reply);
            SignIn(client, PostRealm, "alice");
            SignIn(client, ArtifactRealm, "alice");

            var page = client.Get(signOut);
            Assert.Contains("<img src=\"" + ArtifactRealm + "wsfed?wa=wsignoutcleanup1.0\"", page.Body);
            Assert.DoesNotContain(Reply + "?wa=wsignoutcleanup1.0", page.Body);
            Assert.Contains("location.replace(\"" + Reply + "\")", page.Body);
            Assert.Equal("false", client.Get(SingleSignOnProbe).Body);

            // Signed in to the replying relying party only: straight to the reply.
            Assert.True(SignIn(client, PostRealm, "alice").Fields.ContainsKey("wresult"));
            Assert.Equal(new Uri(Reply), client.Get(signOut).Location);

            var cleanup = client.Get("sts/wsfed?wa=wsignoutcleanup1.0");
            Assert.Equal(HttpStatusCode.OK, cleanup.Status);
            Assert.Contains("You are signed out.", cleanup.Body);
        }

        [Fact]
        public void HomeRealmDiscoveryListsTheUpstreamIdentityProvider()
        {
            var client = new SiteClient();
            var query = "sts/hrd?protocol=wsfederation&realm=" + Uri.EscapeDataString(PostRealm);

            var list = client.Get(query + "&version=1.0&callback=cb").Body;
            Assert.StartsWith("cb([{", list);
            Assert.Contains("\"Name\":\"Example upstream identity provider\"", list);
            Assert.Contains("wa=wsignin1.0", list);
            Assert.Contains("whr=https%3a%2f%2f127.0.0.1%2fupstream-idp%2f", list);

            var missing = client.Get(query);
            Assert.Equal(HttpStatusCode.BadRequest, missing.Status);
            Assert.Contains("Invalid parameter 'version'", WebUtility.HtmlDecode(missing.Body));
        }

        [Fact]
        public void TheTokenServiceClientIssuesForTheOnBehalfOfUser()
        {
            var configuration = new SolmerenSecurityTokenServiceConfiguration(false) { SecurityTokenService = typeof(RecordingTokenService) };
            configuration.SecurityTokenHandlerCollectionManager["OnBehalfOf"] = configuration.SecurityTokenHandlers;
            var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "alice") }, "Password"));
            var request = new RequestSecurityToken { OnBehalfOf = new SecurityTokenElement(new SessionSecurityToken(user)) };

            // No caller token: the caller is the OnBehalfOf user, not the process's Windows identity.
            new SolmerenSecurityTokenServiceClient(configuration).RequestToken(request, null);
            Assert.Equal("alice", RecordingTokenService.Caller.Identity.Name);
        }

        private static string SignInAddress(string realm)
        {
            return "sts/wsfed?wa=wsignin1.0&wctx=ctx&wtrealm=" + Uri.EscapeDataString(realm);
        }

        private static Dictionary<string, string> Credentials(string user, string password)
        {
            return new Dictionary<string, string> { { "UserName", user }, { "Password", password } };
        }

        /// <summary>Signs in to the relying party, through the form unless single sign-on answers.</summary>
        private static SiteClient.Page SignIn(SiteClient client, string realm, string user)
        {
            var page = client.Get(SignInAddress(realm));
            return page.Fields.ContainsKey("Password") ? client.Submit(page, Credentials(user, user + "-password")) : page;
        }

        private static void AssertTokenPostedFor(string user, SiteClient.Page page)
        {
            Assert.Equal(new Uri(PostRealm + "wsfed"), page.FormAction);
            Assert.Equal("wsignin1.0", page.Fields["wa"]);
            Assert.Equal("ctx", page.Fields["wctx"]);
            Assert.Equal(user, SignedAssertionName(page.Fields["wresult"]));
        }

        /// <summary>The subject of the SAML 1.1 assertion in the RSTR, whose signature must verify with the signing certificate.</summary>
        private static string SignedAssertionName(string response)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(response.TrimStart('\uFEFF'));
            var assertion = (XmlElement)document.GetElementsByTagName("Assertion", "urn:oasis:names:tc:SAML:1.0:assertion")[0];
            var signedXml = new AssertionSignedXml(assertion);
            signedXml.LoadXml((XmlElement)assertion.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(signedXml.CheckSignature(SiteClient.Certificate("signing"), true));
            return assertion.GetElementsByTagName("NameIdentifier", assertion.NamespaceURI)[0].InnerText;
        }

        private static byte[] Sign(byte[] data, string certificate)
        {
            using (var key = SiteClient.Certificate(certificate).GetRSAPrivateKey())
            {
                return key.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>A SAML 1.1 assertion names its signed element by AssertionID.</summary>
        private sealed class AssertionSignedXml : SignedXml
        {
            public AssertionSignedXml(XmlElement element)
                : base(element)
            {
            }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return document.SelectSingleNode("//*[@AssertionID='" + idValue + "']") as XmlElement ?? base.GetIdElement(document, idValue);
            }
        }

        private sealed class RecordingTokenService : TokenService
        {
            public RecordingTokenService(SolmerenSecurityTokenServiceConfiguration configuration)
                : base(configuration)
            {
            }

            public static IClaimsPrincipal Caller { get; private set; }

            public override RequestSecurityTokenResponse Issue(IClaimsPrincipal principal, RequestSecurityToken request)
            {
                Caller = principal;
                return new RequestSecurityTokenResponse();
            }

            protected override Scope GetScope(IClaimsPrincipal principal, RequestSecurityToken request)
            {
                throw new NotSupportedException();
            }

            protected override IClaimsIdentity GetOutputClaimsIdentity(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope)
            {
                throw new NotSupportedException();
            }
        }
    }
}
