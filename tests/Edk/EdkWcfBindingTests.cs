/*
 * Integration tests for the Edk WCF binding against a local CmisStandInServer started in Edk mode.
 * Service proxies for folders, streamed content and path lookup call it over HTTP with Basic
 * credentials. Other tests check that ids not in the Edk form are refused, and which credentials
 * the binding installs when a certificate and token cache are configured. A final test round-trips
 * Edk extension values through the Edk serializer with no server. All tests of the class share the
 * fixture's server, and Dispose resets the process-wide ObjectId.Validator after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Exceptions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Edk.Abstractions;
using Solmeren.Edk.Abstractions.Bindings.Services;
using Solmeren.Edk.WcfBinding;
using Solmeren.Edk.XmlSerializer.Message;
using Solmeren.IdentityModel.Protocols.WSTrust.Caching;
using Solmeren.Stubs.CmisServer;
using Xunit;

namespace Solmeren.Tests.Edk
{
    /// <summary>Starts one stand-in server in Edk mode on a free port of 127.0.0.1.</summary>
    public sealed class EdkStandInServerFixture : IDisposable
    {
        public const string UserName = "tester";
        public const string Password = "secret";

        /// <summary>
        /// Starts the server in Edk mode with the credentials the tests send, on a port found to be
        /// free just before.
        /// </summary>
        public EdkStandInServerFixture()
        {
            Server = new CmisStandInServer(UserName, Password, edk: true);
            Server.Start(FreePort());
        }

        public CmisStandInServer Server { get; }

        /// <summary>
        /// Binding a listener to port 0 makes the system pick an unused port. The port is read from
        /// the bound endpoint and the listener is stopped so that the server can take the port.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs once after every test of the class, since the fixture and its server are shared.
        /// </summary>
        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class EdkWcfBindingTests : IClassFixture<EdkStandInServerFixture>, IDisposable
    {
        /// <summary>
        /// Pattern for Edk folder ids: URN:IVIS:, six digits, :FLD- and seven digits, anchored at
        /// both ends.
        /// </summary>
        private const string EdkFolderId = @"^URN:IVIS:\d{6}:FLD-\d{7}$";
        private readonly EdkStandInServerFixture fixture;

        public EdkWcfBindingTests(EdkStandInServerFixture fixture)
        {
            this.fixture = fixture;
        }

        // The Edk reader leaves its validator process-wide; the CMIS tests build ids of another form.
        public void Dispose()
        {
            // A null validator leaves ids to whatever check ObjectId applies without one, so the
            // next test starts from the same state.
            ObjectId.Validator = null;
        }

        /// <summary>
        /// A new RepositoryId is built on each access, so the id passes through whichever validator
        /// is current at that moment.
        /// </summary>
        private static RepositoryId Repo => new RepositoryId(CmisStandInRepository.EdkRepositoryId);

        /// <summary>
        /// The configured user name and password are sent with HTTP Basic authentication.
        /// MaxReceivedMessageSize 1 &lt;&lt; 24 is 16,777,216 bytes, room for content replies.
        /// Without a url the fixture's server is used.
        /// </summary>
        private T Service<T>(string url = null) where T : IService
        {
            var configuration = new EdkConfiguration();
            configuration.SetClientCreditals(EdkStandInServerFixture.UserName, EdkStandInServerFixture.Password);
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = 1 << 24 };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            return new EdkWcfBinding(configuration).GetService<T>(binding, new EndpointAddress(url ?? fixture.Server.Url));
        }

        private static IPropertyDictionary Properties(string typeId, string name) => new PropertyDictionary
        {
            new PropertyId(new PropertyIdDefinition { Id = "cmis:objectTypeId" }, new[] { typeId }),
            new PropertyString(new PropertyStringDefinition { Id = "cmis:name" }, new[] { name }),
        };

        /// <summary>
        /// Reads the whole content as UTF-8 text; disposing the reader also disposes the content
        /// stream.
        /// </summary>
        private static string Read(IContentStream content)
        {
            using (var reader = new StreamReader(content.Stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Text(IObjectInfo info, string propertyId) => info.Properties[propertyId].FirstValueAsString;

        [Fact]
        public async Task AdvancedServiceGetsOrCreatesFoldersAndSetsArchivedOn()
        {
            var advanced = Service<IAdvancedService>();

            FolderId folder = await advanced.GetOrCreateFolder(Repo, "/Advanced/Archive");
            Assert.Matches(EdkFolderId, folder.Id);
            // Asking again for the same path returns the same folder rather than a second one.
            Assert.Equal(folder.Id, (await advanced.GetOrCreateFolder(Repo, "/Advanced/Archive")).Id);

            IObjectInfo user = await advanced.GetOrCreateUserFolder(Repo, "jdoe", "tests", "tx-1", null);
            Assert.Equal("/Users/jdoe", Text(user, "cmis:path"));
            // The repeated call, with the fourth argument null, must still find the same user
            // folder under /Users/.
            Assert.Equal(user.Id, (await advanced.GetOrCreateUserFolder(Repo, "jdoe", "tests", null, null)).Id);
            // The current-user variant takes the user name from the configured credentials, so its
            // path ends in the fixture's user name.
            IObjectInfo current = await advanced.GetOrCreateCurrentUserFolder(Repo, "tests", null, "cmis:path");
            Assert.Equal("/Users/" + EdkStandInServerFixture.UserName, Text(current, "cmis:path"));

            var objects = Service<IObjectService>();
            DocumentId document = await objects.CreateDocument(Repo, Properties("cmis:document", "report.txt"), folder, null, VersioningState.Major, null, null, null);
            // The result carries the document id and a change token that must equal the token the
            // object now reports, and the object must now hold the archived-on property.
            IObjectIdChangeToken archived = await advanced.SetArchivedOn(Repo, document);
            Assert.Equal(document.Id, archived.Id.Id);
            IPropertyDictionary properties = await objects.GetProperties(Repo, document, null);
            Assert.Equal(archived.ChangeToken, properties["cmis:changeToken"].FirstValueAsString);
            Assert.True(properties.ContainsKey(CmisStandInRepository.ArchivedOnProperty));
        }

        [Fact]
        public async Task StreamedContentIsCreatedSetAndRead()
        {
            var streams = Service<IObjectStreamManagementService>();
            FolderId folder = await Service<IAdvancedService>().GetOrCreateFolder(Repo, "/Streamed");
            byte[] first = Encoding.UTF8.GetBytes("first content");

            // The ContentStream carries only metadata (file name, length and MIME type) with a
            // null stream; the bytes go in the separate stream argument at the end.
            DocumentId document = await streams.CreateDocument(Repo, Properties("cmis:document", "a.txt"), folder,
                new ContentStream((Stream)null, "a.txt", first.Length, "text/plain"), VersioningState.Major, null, null, null, new MemoryStream(first));
            IContentStream content = await streams.GetContentStream(Repo, document, null, null, null);
            Assert.Equal("text/plain", content.MimeType);
            Assert.Equal("a.txt", content.FileName);
            Assert.Equal(first.Length, content.Length);
            Assert.Equal("first content", Read(content));

            byte[] second = Encoding.UTF8.GetBytes("second, longer content");
            // With overwrite set, the new content replaces the old, and the next read shows the
            // new file name and text.
            IObjectIdChangeToken changed = await streams.SetContentStream(Repo, document, true, null,
                new ContentStream((Stream)null, "b.txt", second.Length, "text/markdown"), new MemoryStream(second));
            Assert.Equal(document.Id, changed.Id.Id);
            content = await streams.GetContentStream(Repo, document, null, null, null);
            Assert.Equal("b.txt", content.FileName);
            Assert.Equal("second, longer content", Read(content));

            await streams.DeleteContentStream(Repo, document, null);
            // After the content is deleted, reading it is expected to fail with a constraint
            // exception rather than return an empty stream.
            await Assert.ThrowsAsync<CmisConstraintException>(() => streams.GetContentStream(Repo, document, null, null, null));
        }

        [Fact]
        public async Task GetObjectByPathCreatesMissingFoldersOnRequest()
        {
            var objects = Service<IEdkObjectService>();

            // With the last flag false a missing path is not found. With it true, each missing
            // folder along the path is created and the last one is returned, which the overload
            // without the flag then finds.
            await Assert.ThrowsAsync<CmisObjectNotFoundException>(() => objects.GetObjectByPath(Repo, "/ByPath/A/B", null, false, null, null, false, false, false));
            IObjectInfo created = await objects.GetObjectByPath(Repo, "/ByPath/A/B", null, false, null, null, false, false, true);
            Assert.Matches(EdkFolderId, created.Id);
            Assert.Equal("/ByPath/A/B", Text(created, "cmis:path"));
            Assert.Equal(created.Id, (await objects.GetObjectByPath(Repo, "/ByPath/A/B", null, false, null, null, false, false)).Id);
        }

        [Fact]
        public async Task IdsOfAnotherFormAreRefused()
        {
            // A CMIS-mode stand-in answers with ids such as "id1", which the Edk validator refuses.
            using (var cmis = new CmisStandInServer())
            {
                cmis.Start(EdkStandInServerFixture.FreePort());
                // The validator is cleared before the call, so the one in force afterwards is the
                // one the Edk reader leaves.
                ObjectId.Validator = null;
                var objects = Service<IObjectService>(cmis.Url);

                Exception refused = await Assert.ThrowsAnyAsync<Exception>(() => objects.CreateFolder(
                    new RepositoryId(CmisStandInRepository.RepositoryId), Properties("cmis:folder", "f"), new FolderId(CmisStandInRepository.RootFolderId), null, null, null));
                // The refusal arrives wrapped, so Chain walks the inner exceptions to find both
                // the XmlException and the ArgumentException about the identifier format.
                Assert.Contains(Chain(refused), e => e is XmlException);
                Assert.Contains(Chain(refused), e => e is ArgumentException && e.Message.Contains("identifier format"));
            }

            // The validator the reader left in place: Edk forms pass, others do not.
            Assert.Throws<ArgumentException>(() => new RepositoryId(CmisStandInRepository.RepositoryId));
            // A document id with five digits after DOC- is refused, while ten digits followed by a
            // version suffix pass.
            Assert.Throws<ArgumentException>(() => new DocumentId("URN:IVIS:123456:DOC-12345"));
            Assert.Equal("URN:IVIS:123456:DOC-0123456789-V1.2", new DocumentId("URN:IVIS:123456:DOC-0123456789-V1.2").Id);
            Assert.Equal(CmisStandInRepository.EdkRepositoryId, Repo.Id);
        }

        [Fact]
        public async Task ClientWithTokenCacheAndCertificateHoldsTheCertificate()
        {
            // The certificate goes into the current user's personal store because the
            // configuration looks it up there by thumbprint; the finally block removes it again.
            var certificate = new X509Certificate2(Convert.FromBase64String(CertificateDer));
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            try
            {
                // With the token cache enabled, the binding is expected to install
                // CachedClientCredentials that carry the certificate found by thumbprint.
                var configuration = new EdkConfiguration { IsSecurityTokenCacheEnabled = true };
                configuration.SetClientCreditals(StoreLocation.CurrentUser, StoreName.My, X509FindType.FindByThumbprint, certificate.Thumbprint);
                var probe = new CredentialsProbe();
                using (var server = new CmisStandInServer(edk: true))
                {
                    server.Start(EdkStandInServerFixture.FreePort());
                    // The probe is added as an endpoint behavior so that it records the endpoint's
                    // ClientCredentials when the client side is applied.
                    var advanced = new EdkWcfBinding(configuration).GetService<IAdvancedService>(new BasicHttpBinding(), new EndpointAddress(server.Url), new[] { probe });
                    Assert.Matches(EdkFolderId, (await advanced.GetOrCreateFolder(Repo, "/Certified")).Id);
                }

                Assert.IsType<CachedClientCredentials>(probe.Credentials);
                Assert.Equal(certificate.Thumbprint, probe.Credentials.ClientCertificate.Certificate.Thumbprint);
            }
            finally
            {
                store.Remove(certificate);
                store.Close();
            }
        }

        /// <summary>A self-signed certificate without its key, put in the user's store for the test.</summary>
        private const string CertificateDer = "MIICFjCCAX+gAwIBAgIUDrQahdyPpXGiO321D0llNiuDgVYwDQYJKoZIhvcNAQELBQAwHDEaMBgGA1UEAwwRU29sbWVyZW4gRWRrIHRlc3QwIBcNMjYxMjEzMjI0OTQ1WhgPMjEyNjExMTkyMjQ5NDVaMBwxGjAYBgNVBAMMEVNvbG1lcmVuIEVkayB0ZXN0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC+rqVOvR1BznfpiJ2zbqz8TGBRpFobA7xWNCScCcdXzA2+QW8KqHKIl04UXIPaBccUIMhpKVwkXs4FUqFIPOuIArjfcfrlmHUsfAIgxns4Oj2noKWWb5+fL9fd7ayyiDPzhNrnhSfDzjAcL+vAbZJEIETdtuZhSOnn6W7CUailAwIDAQABo1MwUTAdBgNVHQ4EFgQUmLGTp3Xo0uxIsVhU/SYRUWFI1tQwHwYDVR0jBBgwFoAUmLGTp3Xo0uxIsVhU/SYRUWFI1tQwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQBMDs6XrnOyVGqTFaWIeZ9Ikkeeno5W9dEmEo0p3dNHb+7M/sKXNC2AQJzXuhzMzcZvl4C1FjbxRBiDQp7z3SSQ8vgIvf0Qxw+nlwmXnUeaTnOIricGL7fXq0syg5gqNb2CC90RURoha+wElhYEWx+O0pXmBXfqqErKT0KBHmE20w==";

        /// <summary>Holds the client credentials of the endpoint when the channel is built.</summary>
        private sealed class CredentialsProbe : IEndpointBehavior
        {
            /// <summary>
            /// Set in ApplyClientBehavior; the other members do nothing because only the client
            /// side is observed.
            /// </summary>
            public ClientCredentials Credentials { get; private set; }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) => Credentials = endpoint.Behaviors.Find<ClientCredentials>();

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

            public void Validate(ServiceEndpoint endpoint) { }
        }

        /// <summary>
        /// Yields the exception and then each inner exception in turn, outermost first; a null
        /// argument yields nothing.
        /// </summary>
        private static IEnumerable<Exception> Chain(Exception exception)
        {
            for (; exception != null; exception = exception.InnerException)
            {
                yield return exception;
            }
        }

        /// <summary>The extension values the binding passes on but the stand-in does not send back.</summary>
        [Fact]
        public void EdkExtensionsRoundTripThroughTheSerializer()
        {
            // The retention value is a long UTC file time. After the round trip it comes back as
            // its string form, so extension values are read back as text.
            long retention = new DateTime(2030, 1, 31, 12, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
            var move = RoundTrip(new MoveObjectRequest("repo", "doc", "from", "to",
                new Dictionary<string, object> { { EdkExtensionKeys.MoveObject_RetentionDateKey, retention } }));
            Assert.Equal(retention.ToString(), move.Extensions[EdkExtensionKeys.MoveObject_RetentionDateKey]);

            var content = new ContentStream(new MemoryStream(new byte[] { 1, 2, 3 }), "x.bin", 3, "application/octet-stream",
                new Dictionary<string, object> { { EdkExtensionKeys.ContentStream_Md5Key, "5289df737df57326fcdd22597afb1fac" } });
            var create = RoundTrip(new CreateDocumentRequest("repo", Properties("cmis:document", "x.bin"), "root", content, null, null, null, null));
            Assert.Equal("5289df737df57326fcdd22597afb1fac", create.ContentStream.Extensions[EdkExtensionKeys.ContentStream_Md5Key]);

            var aces = new Acl(new[] { new Ace("jdoe", new[] { "cmis:read" }) }) { Extensions = new Dictionary<string, object> { { EdkExtensionKeys.AccessControlList_RemoveInheritedKey, true } } };
            var apply = RoundTrip(new ApplyAclRequest("repo", "doc", aces, null, null));
            // A boolean extension likewise comes back as the text of true.ToString().
            Assert.Equal(true.ToString(), apply.AddAces.Extensions[EdkExtensionKeys.AccessControlList_RemoveInheritedKey]);
        }

        /// <summary>
        /// Same steps as a plain round trip, but with the Edk writer and reader. The builder is
        /// read only after the writer is disposed and has flushed its XML.
        /// </summary>
        private static T RoundTrip<T>(T message) where T : IMessage
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new EdkSerializerWriter().WriteMessage(writer, message);
            }

            using (var reader = XmlReader.Create(new StringReader(xml.ToString())))
            {
                return Assert.IsType<T>(new EdkSerializerReader(new CmisIdValidator()).ReadMessage(reader));
            }
        }
    }
}
