/*
 * Runs in-process unit tests of the identity model library, with no server. The tests cover
 * argument checks on SAML artifact construction and a WS-Federation sign-in request read from a
 * query string and written back through the serializer. They also cover the string converters, the
 * byte layout of a type 4 artifact and a session formatter round trip. Each test builds its own
 * objects, so the tests share no state and their order does not matter.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Http.Converters;
using Solmeren.IdentityModel.Protocols;
using Solmeren.IdentityModel.Protocols.WSFederation;
using Solmeren.IdentityModel.Protocols.WSTrust;
using Solmeren.IdentityModel.Web.Session;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    public class IdentityModelTests
    {
        /// <summary>
        /// Resolution endpoint that fails on any lookup, so a test that makes the serializer
        /// resolve an artifact fails with this exception instead of going anywhere.
        /// </summary>
        private sealed class NoResolutionEndpoint : IResolutionEndpoint
        {
            public Uri Find(ISamlArtifact samlArtifact, EndpointType endpointType) => throw new InvalidOperationException("No pointer expected.");
        }

        // As ProtocolProviderCollection joins it: encoding binding, then the WS-Trust payload binding.
        private static HttpWsFedMessageSerializer WsFedSerializer() =>
            new HttpWsFedMessageSerializer(new WSTrustProtocolSerializer(), new NoResolutionEndpoint());

        [Fact]
        public void ContractRequiresRaisesTheRequestedArgumentExceptionOnlyWhenTheConditionFails()
        {
            // Each failing precondition raises the exception type the check asks for: null gives
            // ArgumentNullException, empty gives ArgumentException, out of range gives
            // ArgumentOutOfRangeException, each naming its parameter.
            var isNull = Assert.Throws<ArgumentNullException>(() => SamlArtifact.LoadSamlArtifactFromString(null));
            Assert.Equal("artifact", isNull.ParamName);
            Assert.Contains("Precondition failed", isNull.Message);

            var empty = Assert.Throws<ArgumentException>(() => new SamlArtifact2(""));
            Assert.Equal("sourceLocation", empty.ParamName);

            // The endpoint index fills two bytes of the artifact, so 0x10000 is the first value
            // refused and 0xFFFF, tried below, the last one accepted.
            var range = Assert.Throws<ArgumentOutOfRangeException>(() => new SamlArtifact4(0x10000, "https://idp.example/"));
            Assert.Equal("endpointIndex", range.ParamName);

            // True conditions pass through.
            Assert.NotNull(new SamlArtifact4(0xFFFF, "https://idp.example/"));
            // Loading the text of a SamlArtifact2 returns that subclass again, not just the base
            // class.
            Assert.IsType<SamlArtifact2>(SamlArtifact.LoadSamlArtifactFromString(new SamlArtifact2("https://idp.example/").ToString()));
        }

        [Fact]
        public void WsFedSerializerReadsASignInRequestAndWritesItBack()
        {
            var serializer = WsFedSerializer();
            // HttpRequest takes file name, URL and query separately; query values are
            // percent-encoded, so wctx decodes to rm=0&id=passive and wct to a UTC time.
            var request = new HttpRequestWrapper(new HttpRequest("", "https://sts.example/sts/wsfed",
                "wa=wsignin1.0&wtrealm=https%3a%2f%2frp.example%2f&wreply=https%3a%2f%2frp.example%2fback&wctx=rm%3d0%26id%3dpassive&wct=2010-01-02T03%3a04%3a05Z"));

            // The non-generic ReadMessage picks the message class from wa, and the sign-in request
            // also builds a WS-Trust request whose AppliesTo and ReplyTo come from wtrealm and
            // wreply.
            var read = Assert.IsType<HttpWsFedSignInRequestMessage>(serializer.ReadMessage(request));
            Assert.Equal(new Uri("https://sts.example/sts/wsfed"), read.BaseUri);
            Assert.Equal(new Uri("https://rp.example/"), read.Realm);
            Assert.Equal(new Uri("https://rp.example/back"), read.Reply);
            Assert.Equal("rm=0&id=passive", read.Context);
            Assert.Equal(new DateTime(2010, 1, 2, 3, 4, 5, DateTimeKind.Utc), read.CurrentTime);
            Assert.Equal("https://rp.example/", read.WsTrustMessage.AppliesTo.Uri.AbsoluteUri);
            Assert.Equal("https://rp.example/back", read.WsTrustMessage.ReplyTo);

            // Written back, the token request made from the parts travels in wreq and is read again.
            var url = new Uri(serializer.GetRequestUrl(read));
            var query = HttpUtility.ParseQueryString(url.Query);
            Assert.Equal("https://sts.example/sts/wsfed", url.GetLeftPart(UriPartial.Path));
            Assert.Equal("wsignin1.0", query["wa"]);
            Assert.Equal("https://rp.example/", query["wtrealm"]);
            Assert.Equal("https://rp.example/back", query["wreply"]);
            Assert.Equal("rm=0&id=passive", query["wctx"]);
            Assert.Contains("RequestSecurityToken", query["wreq"]);

            // The generic overload reads the written URL and restores the WS-Trust request from
            // wreq, with wctx as its Context.
            var again = serializer.ReadMessage<HttpWsFedSignInRequestMessage>(url);
            Assert.Equal(read.Realm, again.Realm);
            Assert.Equal(read.Reply, again.Reply);
            Assert.Equal("rm=0&id=passive", again.WsTrustMessage.Context);
            Assert.Equal("https://rp.example/", again.WsTrustMessage.AppliesTo.Uri.AbsoluteUri);

            // A built request gets wa and its send time; without a token request there is no wreq.
            var built = HttpUtility.ParseQueryString(new Uri(serializer.GetRequestUrl(
                new HttpWsFedSignInRequestMessage(new Uri("https://sts.example/sts/wsfed"), new Uri("https://rp.example/")))).Query);
            Assert.Equal("wsignin1.0", built["wa"]);
            Assert.Equal("https://rp.example/", built["wtrealm"]);
            Assert.NotNull(built["wct"]);
            Assert.Null(built["wreq"]);

            // Not a sign-in request (wa of a sign-out), and a sign-in request without wtrealm.
            Assert.IsType<HttpWsFedSignOutRequestMessage>(serializer.ReadMessage(new HttpRequestWrapper(new HttpRequest("", "https://sts.example/sts/wsfed", "wa=wsignout1.0&wtrealm=https%3a%2f%2frp.example%2f"))));
            // Where the non-generic overload above returned the sign-out class, the generic one
            // throws HttpMessageException for a wa of another type, and on the next line for a
            // missing wtrealm.
            Assert.Throws<HttpMessageException>(() => serializer.ReadMessage<HttpWsFedSignInRequestMessage>(new Uri("https://sts.example/sts/wsfed?wa=wsignout1.0&wtrealm=https%3a%2f%2frp.example%2f")));
            Assert.Throws<HttpMessageException>(() => serializer.ReadMessage<HttpWsFedSignInRequestMessage>(new Uri("https://sts.example/sts/wsfed?wa=wsignin1.0&wreply=https%3a%2f%2frp.example%2f")));
        }

        [Fact]
        public void ConvertersRoundTripAndRejectBadInput()
        {
            var c = CultureInfo.InvariantCulture;
            var url = new UrlConverter();
            Assert.Equal(new Uri("https://rp.example/a?b=c"), url.ConvertFrom(null, c, "https://rp.example/a?b=c"));
            Assert.Equal("https://rp.example/a?b=c", url.ConvertTo(null, c, new Uri("https://rp.example/a?b=c"), typeof(string)));
            // A string without a scheme is not an absolute URI and fails parsing; ConvertTo takes
            // only a Uri value, so a string value is refused.
            Assert.Throws<UriFormatException>(() => url.ConvertFrom(null, c, "rp.example/a"));
            Assert.Throws<ArgumentException>(() => url.ConvertTo(null, c, "https://rp.example/", typeof(string)));

            // These bytes make base64 use both '+' and '/': FB FF 00 encodes as '+/8A', and the
            // last byte 10 as 'EA' followed by '==' padding.
            var bytes = new byte[] { 0xFB, 0xFF, 0x00, 0x10 };
            var base64 = new Base64Converter();
            Assert.Equal("+/8AEA==", base64.ConvertTo(null, c, bytes, typeof(string)));
            Assert.Equal(bytes, (byte[])base64.ConvertFrom(null, c, "+/8AEA=="));
            Assert.Throws<FormatException>(() => base64.ConvertFrom(null, c, "+/8AEA=!"));

            // Base64url swaps '+' for '-' and '/' for '_' and drops padding, so the same bytes
            // give '-_8AEA'; a length of 1 modulo 4, as in '-_8AE', can hold no whole byte and
            // throws.
            var base64Url = new Base64UrlConverter();
            Assert.Equal("-_8AEA", base64Url.ConvertTo(null, c, bytes, typeof(string)));
            Assert.Equal(bytes, (byte[])base64Url.ConvertFrom(null, c, "-_8AEA"));
            Assert.Equal(new byte[] { 0xFB, 0xFF, 0x00 }, Base64UrlConverter.Decode("-_8A"));
            Assert.Throws<FormatException>(() => Base64UrlConverter.Decode("-_8AE"));

            var time = new DateTime(2010, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var xml = new XmlDateTimeConverter();
            // The local time on the next line comes out as the same 03:04:05Z, and input with an
            // offset, 04:04:05+01:00, maps back to the same instant.
            Assert.Equal("2010-01-02T03:04:05Z", xml.ConvertTo(null, c, time, typeof(string)));
            Assert.Equal("2010-01-02T03:04:05Z", xml.ConvertTo(null, c, time.ToLocalTime(), typeof(string)));
            Assert.Equal(time, ((DateTime)xml.ConvertFrom(null, c, "2010-01-02T04:04:05+01:00")).ToUniversalTime());
            Assert.Throws<FormatException>(() => xml.ConvertFrom(null, c, "02/01/2010"));

            var epoch = new EpochTimeConverter();
            // 2010-01-01T00:00:00Z is 1262304000 seconds; one day (86400) plus 3 h 4 min 5 s
            // (11045) gives 1262401445. Negative input is refused.
            Assert.Equal("1262401445", epoch.ConvertTo(null, c, time, typeof(string)));
            Assert.Equal(time, ((DateTime)epoch.ConvertFrom(null, c, "1262401445")).ToUniversalTime());
            Assert.Throws<FormatException>(() => epoch.ConvertFrom(null, c, "-1"));
        }

        [Fact]
        public void SamlArtifact4CarriesEndpointIndexAndSourceIdOfItsIssuer()
        {
            const string issuer = "https://idp.example/sts";
            var artifact = new SamlArtifact4(0x0102, issuer);
            string text = artifact.ToString();

            // The artifact text is base64 of 44 bytes: 2 bytes of type code 0x0004, 2 bytes of
            // endpoint index (0x0102 here), 20 bytes of SourceId and 20 more bytes.
            byte[] raw = Convert.FromBase64String(text);
            Assert.Equal(44, raw.Length);
            Assert.Equal(new byte[] { 0x00, 0x04, 0x01, 0x02 }, raw.Take(4).ToArray());

            var loaded = Assert.IsType<SamlArtifact4>(SamlArtifact.LoadSamlArtifactFromString(text));
            Assert.Equal(0x0102, loaded.EndpointIndex);
            using (var sha1 = SHA1.Create())
            {
                // SourceId is the SHA-1 hash of the issuer's UTF-8 bytes, which is why
                // VerifyArtifact accepts the issuer and refuses another address.
                Assert.Equal(sha1.ComputeHash(Encoding.UTF8.GetBytes(issuer)), loaded.SourceId);
            }

            Assert.Equal(raw.Skip(4).Take(20).ToArray(), loaded.SourceId);
            Assert.Equal(artifact.AssertionHandle, loaded.AssertionHandle);
            Assert.Equal(text, loaded.ToString());
            Assert.True(loaded.VerifyArtifact(issuer));
            Assert.False(loaded.VerifyArtifact("https://other.example/sts"));

            // Each artifact gets its own handle; a wrong length is refused.
            Assert.NotEqual(artifact.AssertionHandle, new SamlArtifact4(0x0102, issuer).AssertionHandle);
            Assert.Throws<ArgumentException>(() => SamlArtifact.LoadSamlArtifactFromByteArray(raw.Take(43).ToArray()));
        }

        [Serializable]
        private class SessionItem { public string Name; public int Rank; }

        [Serializable]
        private class SessionEntry { public Collection<SessionItem> Items; public string Owner; }

        [Fact]
        public void SessionFormaterReadsBackAnObjectWithACollectionField()
        {
            var formatter = new SessionFormater();
            var stream = new MemoryStream();
            formatter.Serialize(stream, new SessionEntry { Items = new Collection<SessionItem> { new SessionItem { Name = "a", Rank = 1 }, new SessionItem { Name = "b", Rank = 2 } }, Owner = "alice" });
            // The stream is rewound after writing so Deserialize starts at the first byte.
            stream.Position = 0;

            var read = Assert.IsType<SessionEntry>(formatter.Deserialize(stream));
            Assert.Equal(new[] { "a:1", "b:2" }, read.Items.Select(item => item.Name + ":" + item.Rank));
            Assert.Equal("alice", read.Owner);
        }
    }
}
