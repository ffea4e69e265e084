/*
 * Exercises the CMIS WCF binding end to end over HTTP, covering the repository, navigation,
 * object, versioning, discovery, multi-filing, ACL, policy and relationship services, against one
 * CmisStandInServer that the class fixture starts once for all tests in the class. Each test gets
 * fresh service proxies from the Service helper, which passes a BasicHttpBinding using Basic
 * authentication over plain HTTP, and the server address, to CmisWcfBinding.GetService. Helpers
 * build property sets and UTF-8 text content so tests can create folders and documents, each test
 * using its own names because the server and its repository are shared. Two tests check that
 * faults without a CMIS detail reach the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Exceptions;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding;
using Solmeren.Cmis.WcfBinding.Clients;
using Solmeren.Stubs.CmisServer;
using Xunit;

namespace Solmeren.Tests.Cmis
{
    /// <summary>Starts one CMIS stand-in server on a free port of 127.0.0.1 for the binding tests.</summary>
    public sealed class CmisStandInServerFixture : IDisposable
    {
        /// <summary>
        /// The server is built with these credentials, and Service sends them by default; any other
        /// password makes the server refuse the call, as WrongCredentialsAreRefused checks.
        /// </summary>
        public const string UserName = "tester";
        public const string Password = "secret";

        public CmisStandInServerFixture()
        {
            // Binding to port 0 lets the operating system assign an unused loopback port. The
            // probe is stopped before Start so that the server can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new CmisStandInServer(UserName, Password);
            Server.Start(port);
        }

        /// <summary>
        /// Through IClassFixture one instance serves every test in CmisWcfBindingTests, so objects
        /// one test creates stay in the repository for the others until Dispose.
        /// </summary>
        public CmisStandInServer Server { get; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class CmisWcfBindingTests : IClassFixture<CmisStandInServerFixture>
    {
        /// <summary>
        /// Every test addresses this repository, and the folder and document helpers place
        /// top-level objects under this root folder.
        /// </summary>
        private static readonly RepositoryId Repo = new RepositoryId(CmisStandInRepository.RepositoryId);
        private static readonly FolderId Root = new FolderId(CmisStandInRepository.RootFolderId);
        private readonly CmisStandInServerFixture fixture;

        public CmisWcfBindingTests(CmisStandInServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds a new proxy on each call. The user name and password go into CmisConfiguration,
        /// not into the binding, which only requires Basic credentials over HTTP.
        /// MaxReceivedMessageSize 1 &lt;&lt; 24 is 16,777,216 bytes, well above the WCF default of
        /// 65,536.
        /// </summary>
        private T Service<T>(string password = CmisStandInServerFixture.Password) where T : IService
        {
            var configuration = new CmisConfiguration();
            configuration.UserName.UserName = CmisStandInServerFixture.UserName;
            configuration.UserName.Password = password;
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = 1 << 24 };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            ICmisWcfBinding cmis = new CmisWcfBinding(new CmisClientFactory(configuration));
            return cmis.GetService<T>(binding, new EndpointAddress(fixture.Server.Url));
        }

        /// <summary>
        /// cmis:objectTypeId is always set, and cmis:name only when name is not null, which the
        /// relationship calls use. For example, Properties("cmis:relationship", null,
        /// Id("cmis:sourceId", a), Id("cmis:targetId", b)) yields three properties: the type,
        /// source and target ids.
        /// </summary>
        private static IPropertyDictionary Properties(string typeId, string name, params IProperty[] more)
        {
            var properties = new PropertyDictionary();
            properties.Add(new PropertyId(new PropertyIdDefinition { Id = "cmis:objectTypeId" }, new[] { typeId }));
            if (name != null)
            {
                properties.Add(new PropertyString(new PropertyStringDefinition { Id = "cmis:name" }, new[] { name }));
            }

            foreach (IProperty property in more)
            {
                properties.Add(property);
            }

            return properties;
        }

        private static IProperty Id(string id, string value) => new PropertyId(new PropertyIdDefinition { Id = id }, new[] { value });

        /// <summary>
        /// The length given is the UTF-8 byte count, not the character count. For "hello" both are
        /// 5, the value ObjectServiceCreatesReadsChangesAndDeletes reads back from
        /// cmis:contentStreamLength.
        /// </summary>
        private static IContentStream Text(string text) =>
            new ContentStream(new MemoryStream(Encoding.UTF8.GetBytes(text)), "note.txt", Encoding.UTF8.GetByteCount(text), "text/plain");

        private static string Read(IContentStream content)
        {
            // Disposing the StreamReader also disposes the content stream, so each content stream
            // can be read only once.
            using (var reader = new StreamReader(content.Stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// A null parent means the repository root. Each call opens its own IObjectService proxy.
        /// </summary>
        private async Task<FolderId> NewFolder(string name, FolderId parent = null) =>
            await Service<IObjectService>().CreateFolder(Repo, Properties("cmis:folder", name), parent ?? Root, null, null, null);

        /// <summary>
        /// Documents start as major versions, and VersioningServiceChecksOutAndIn then expects the
        /// label 2.0 after one major check-in.
        /// </summary>
        private async Task<DocumentId> NewDocument(FolderId folder, string name, string text) =>
            await Service<IObjectService>().CreateDocument(Repo, Properties("cmis:document", name), folder, Text(text), VersioningState.Major, null, null, null);

        [Fact]
        public async Task RepositoryServiceListsRepositoriesAndManagesTypes()
        {
            var service = Service<IRepositoryService>();

            // The steps depend on each other: the type is created, listed under cmis:document,
            // renamed, read back and deleted, and the final lookup must then fail with the CMIS
            // not-found exception produced from the server fault.
            Assert.Contains((await service.GetRepositories()), r => r.Id == Repo.Id);
            IRepositoryInfo info = await service.GetRepositoryInfo(Repo);
            Assert.Equal(Root.Id, info.RootFolderId);
            Assert.Equal("1.1", info.CmisVersionSupported);

            // ParentTypeId cmis:document is what makes the new type appear among the children of
            // cmis:document. GetTypeDescendants with depth -1 asks for every level.
            var invoice = new DocumentTypeDefinition { Id = "test:invoice", LocalName = "invoice", LocalNamespace = "urn:test", QueryName = "test:invoice", DisplayName = "Invoice", Description = "d", BaseTypeId = BaseTypeId.CmisDocument, ParentTypeId = "cmis:document", IsCreatable = true, IsFileable = true, IsQueryable = true };
            Assert.Equal("test:invoice", (await service.CreateType(Repo, invoice)).Id);
            Assert.Contains(await service.GetTypeChildren(Repo, "cmis:document", false, null, null), t => t.Id == "test:invoice");
            invoice.DisplayName = "Invoice 2";
            Assert.Equal("Invoice 2", (await service.UpdateType(Repo, invoice)).DisplayName);
            Assert.Equal("Invoice 2", (await service.GetTypeDefinition(Repo, "test:invoice")).DisplayName);
            var tree = await service.GetTypeDescendants(Repo, "cmis:document", -1, false);
            Assert.Contains(tree, c => c.TypeDefinition.Id == "test:invoice");
            await service.DeleteType(Repo, "test:invoice");
            await Assert.ThrowsAsync<CmisObjectNotFoundException>(() => service.GetTypeDefinition(Repo, "test:invoice"));
        }

        [Fact]
        public async Task NavigationServiceWalksFolders()
        {
            var service = Service<INavigationService>();
            FolderId top = await NewFolder("nav");
            FolderId sub = await NewFolder("sub", top);
            DocumentId document = await NewDocument(sub, "doc.txt", "x");

            // The children of top are only sub, because the document lies in sub. The descendants
            // therefore form a chain of top, sub and the document, while the folder tree holds
            // folders only, so sub shows no children there.
            Assert.Equal(new[] { "sub" }, (await service.GetChildren(Repo, top, null, null, false, null, null, true, null, null)).Select(c => c.PathSegment));
            var descendants = await service.GetDescendants(Repo, top, -1, null, false, null, null, true);
            Assert.Equal(document.Id, descendants.Single().Children.Single().Object.Id);
            Assert.Empty((await service.GetFolderTree(Repo, top, -1, null, false, null, null, true)).Single().Children);
            Assert.Equal(top.Id, (await service.GetFolderParent(Repo, sub, null)).Id);
            Assert.Equal(sub.Id, (await service.GetObjectParents(Repo, document, null, false, null, null, true)).Single().Object.Id);
            // The check-out creates a private working copy, which GetCheckedOutDocs for sub is
            // expected to list.
            ObjectId pwc = await Service<IVersioningService>().CheckOut(Repo, document);
            Assert.Contains(await service.GetCheckedOutDocs(Repo, sub, null, null, false, null, null, null, null), o => o.Id == pwc.Id);
        }

        [Fact]
        public async Task ObjectServiceCreatesReadsChangesAndDeletes()
        {
            var service = Service<IObjectService>();
            FolderId folder = await NewFolder("objects");
            DocumentId document = await NewDocument(folder, "a.txt", "hello");

            IObjectInfo read = await service.GetObject(Repo, document, null, true, null, null, false, false);
            Assert.Equal("a.txt", read.Properties["cmis:name"].FirstValueAsString);
            Assert.Contains("canGetContentStream", read.AllowableActions);
            Assert.Equal(document.Id, (await service.GetObjectByPath(Repo, "/objects/a.txt", null, false, null, null, false, false)).Id);
            // "5" is the byte length of "hello" as passed by Text.
            Assert.Equal("5", (await service.GetProperties(Repo, document, "cmis:contentStreamLength"))["cmis:contentStreamLength"].FirstValueAsString);
            Assert.Contains("canSetContentStream", await service.GetAllowableActions(Repo, document));
            Assert.Equal("hello", Read(await service.GetContentStream(Repo, document, null, null, null)));
            Assert.Empty(await service.GetRenditions(Repo, document, null, null, null));

            // SetContentStream replaces the content with "hi" and AppendContentStream adds "
            // there", giving "hi there". After DeleteContentStream the length property is expected
            // to be absent.
            await service.SetContentStream(Repo, document, true, null, Text("hi"));
            await service.AppendContentStream(Repo, document, true, null, Text(" there"));
            Assert.Equal("hi there", Read(await service.GetContentStream(Repo, document, null, null, null)));
            await service.DeleteContentStream(Repo, document, null);
            Assert.Null((await service.GetObject(Repo, document, null, false, null, null, false, false)).Properties.Values.FirstOrDefault(p => p.Id == "cmis:contentStreamLength"));

            IObjectIdChangeToken renamed = await service.UpdateProperties(Repo, document, null, Properties("cmis:document", "b.txt"));
            Assert.Equal(document.Id, renamed.Id.Id);
            // One object id in the bulk update yields exactly one result entry.
            var bulk = new BulkUpdate { ObjectIdAndChangeToken = new[] { (IObjectIdChangeToken)new ObjectIdChangeToken(document, null, null) }, Properties = Properties("cmis:document", "c.txt") };
            Assert.Single(await service.BulkUpdateProperties(Repo, bulk));

            // The copy is moved to objects2, outside folder. The later DeleteTree of folder
            // therefore removes the original document and leaves the copy in place.
            DocumentId copy = await service.CreateDocumentFromSource(Repo, document, Properties("cmis:document", "copy.txt"), folder, VersioningState.Major, null, null, null);
            FolderId other = await NewFolder("objects2");
            Assert.Equal(copy.Id, (await service.MoveObject(Repo, copy, folder, other)).Id);
            ObjectId item = await service.CreateItem(Repo, Properties("cmis:item", "item"), folder, null, null);
            Assert.NotNull(await service.CreateRelationship(Repo, Properties("cmis:relationship", null, Id("cmis:sourceId", document), Id("cmis:targetId", item)), null, null, null));
            Assert.NotNull(await service.CreatePolicy(Repo, Properties("cmis:policy", "policy"), folder, null, null, null));

            await service.DeleteObject(Repo, item, true);
            await Assert.ThrowsAsync<CmisObjectNotFoundException>(() => service.GetObject(Repo, item, null, false, null, null, false, false));
            // An empty result is asserted for DeleteTree, and the following lookup confirms the
            // document inside the deleted folder is gone.
            Assert.Empty(await service.DeleteTree(Repo, folder, true, UnfileObject.Delete, true));
            await Assert.ThrowsAsync<CmisObjectNotFoundException>(() => service.GetObject(Repo, document, null, false, null, null, false, false));
        }

        [Fact]
        public async Task VersioningServiceChecksOutAndIn()
        {
            var service = Service<IVersioningService>();
            DocumentId document = await NewDocument(Root, "versioned.txt", "v1");
            // The latest-version calls below take the version series id rather than a document id,
            // so the series id is read from the document's properties first.
            string series = (await Service<IObjectService>().GetProperties(Repo, document, null))["cmis:versionSeriesId"].FirstValueAsString;

            // The first check-out is cancelled to show that CancelCheckOut releases the document
            // so it can be checked out again.
            ObjectId pwc = await service.CheckOut(Repo, document);
            await service.CancelCheckOut(Repo, pwc);
            pwc = await service.CheckOut(Repo, document);
            ObjectId version2 = await service.CheckIn(Repo, pwc, true, null, Text("v2"), "second", null, null, null);

            IObjectInfo latest = await service.GetObjectOfLatestVersion(Repo, new ObjectId(series), false, null, false, null, null, false, false);
            Assert.Equal(version2.Id, latest.Id);
            Assert.Equal("2.0", (await service.GetPropertiesOfLatestVersion(Repo, new ObjectId(series), false, null))["cmis:versionLabel"].FirstValueAsString);
            // The expected order is newest first: the checked-in version, then the original
            // document.
            Assert.Equal(new[] { version2.Id, document.Id }, (await service.GetAllVersions(Repo, new ObjectId(series), null, false)).Select(v => v.Id));
        }

        [Fact]
        public async Task DiscoveryServiceQueriesAndListsChanges()
        {
            var service = Service<IDiscoveryService>();
            DocumentId document = await NewDocument(Root, "query-me.txt", "q");

            // The name is unique to this test, so exactly one row is expected.
            var found = await service.Query(Repo, "SELECT * FROM cmis:document WHERE cmis:name = 'query-me.txt'", false, false, null, null, null, null);
            Assert.Equal(document.Id, found.Single().Id);
            var changes = await service.GetContentChanges(Repo, null, false, null, false, false, null);
            Assert.Contains(changes, o => o.Id == document.Id);
        }

        [Fact]
        public async Task ContentChangesTellTheTypeAndTimeOfEachChange()
        {
            // The change log token is taken before this test changes anything, so reading changes
            // from it returns only the create, update and delete below. The one-second lower bound
            // still accepts a change time up to a second earlier than the time read here.
            string token = (await Service<IRepositoryService>().GetRepositoryInfo(Repo)).LatestChangeLogToken;
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            DocumentId document = await NewDocument(Root, "changed.txt", "c");
            await Service<IObjectService>().UpdateProperties(Repo, document, null, Properties("cmis:document", "changed2.txt"));
            await Service<IObjectService>().DeleteObject(Repo, document, true);

            var changes = await Service<IDiscoveryService>().GetContentChanges(Repo, token, false, null, false, false, null);
            Assert.All(changes, c => Assert.Equal(document.Id, c.Id));
            Assert.Equal(new List<ChangeType> { ChangeType.Created, ChangeType.Updated, ChangeType.Deleted }, changes.Select(c => c.ChangeEventInfo.ChangeType).ToList());
            Assert.All(changes, c => Assert.InRange(c.ChangeEventInfo.ChangeTime.ToUniversalTime(), before, DateTime.UtcNow));
        }

        [Fact]
        public async Task MultiFilingServiceFilesInTwoFolders()
        {
            var service = Service<IMultiFilingService>();
            FolderId first = await NewFolder("filing1");
            FolderId second = await NewFolder("filing2");
            DocumentId document = await NewDocument(first, "filed.txt", "f");

            // Adding to a second folder gives the document two parents, and removing it from the
            // first leaves only the second.
            await service.AddObjectToFolder(Repo, document, second, true);
            Assert.Equal(2, (await Service<INavigationService>().GetObjectParents(Repo, document, null, false, null, null, false)).Count());
            await service.RemoveObjectFromFolder(Repo, document, first);
            Assert.Equal(second.Id, (await Service<INavigationService>().GetObjectParents(Repo, document, null, false, null, null, false)).Single().Object.Id);
        }

        [Fact]
        public async Task AclServiceAppliesAndReadsAces()
        {
            var service = Service<IAclService>();
            DocumentId document = await NewDocument(Root, "acl.txt", "a");

            // The ACE for the principal is added with read and write while write is removed in the
            // same call, so only cmis:read is expected to remain.
            IAcl applied = await service.ApplyAcl(Repo, document, new Acl(new[] { new Ace("alice", new[] { "cmis:read", "cmis:write" }) }), new Acl(new[] { new Ace("alice", new[] { "cmis:write" }) }), AclPropagation.ObjectOnly);
            Assert.Equal(new[] { "cmis:read" }, applied.Aces.Single(a => a.Principal.PrincipalId == "alice").Permissions);
            Assert.Contains((await service.GetAcl(Repo, document, false)).Aces, a => a.Principal.PrincipalId == "alice");
        }

        [Fact]
        public async Task PolicyServiceAppliesAndRemovesPolicies()
        {
            var service = Service<IPolicyService>();
            DocumentId document = await NewDocument(Root, "policy-target.txt", "p");
            // A null folder creates the policy without filing it in any folder.
            PolicyId policy = await Service<IObjectService>().CreatePolicy(Repo, Properties("cmis:policy", "retention"), null, null, null, null);

            await service.ApplyPolicy(Repo, policy, document);
            Assert.Equal(policy.Id, (await service.GetAppliedPolicies(Repo, document, null)).Single().Id);
            await service.RemovePolicy(Repo, policy, document);
            Assert.Empty(await service.GetAppliedPolicies(Repo, document, null));
        }

        [Fact]
        public async Task GetObjectReturnsTheAppliedPolicyIds()
        {
            DocumentId document = await NewDocument(Root, "policy-ids.txt", "p");
            PolicyId policy = await Service<IObjectService>().CreatePolicy(Repo, Properties("cmis:policy", "hold"), null, null, null, null);
            await Service<IPolicyService>().ApplyPolicy(Repo, policy, document);

            // Unlike the other GetObject calls here, this one passes true as the seventh argument,
            // and PolicyIds is expected to hold exactly the applied policy.
            IObjectInfo read = await Service<IObjectService>().GetObject(Repo, document, null, false, null, null, true, false);
            Assert.Equal(new[] { policy.Id }, read.PolicyIds);
        }

        [Fact]
        public async Task RelationshipServiceListsRelationshipsByDirection()
        {
            var service = Service<IRelationshipService>();
            DocumentId source = await NewDocument(Root, "rel-source.txt", "s");
            DocumentId target = await NewDocument(Root, "rel-target.txt", "t");
            RelationshipId relationship = await Service<IObjectService>().CreateRelationship(Repo, Properties("cmis:relationship", null, Id("cmis:sourceId", source), Id("cmis:targetId", target)), null, null, null);

            // Relationships are listed from the source document's side: in the Source direction
            // the relationship appears, in the Target direction nothing does.
            Assert.Equal(relationship.Id, (await service.GetObjectRelationships(Repo, source, false, RelationshipDirection.Source, null, null, false, null, null)).Single().Id);
            Assert.Empty(await service.GetObjectRelationships(Repo, source, false, RelationshipDirection.Target, null, null, false, null, null));
        }

        [Fact]
        public async Task ServerFaultReachesTheCallerAsCmisException()
        {
            var service = Service<IObjectService>();

            // Both server faults carry a CMIS fault detail, which Invoker maps to the matching
            // CMIS exception types. A path without a leading slash is the invalid argument case.
            await Assert.ThrowsAsync<CmisObjectNotFoundException>(() => service.GetObject(Repo, new ObjectId("no-such-object"), null, false, null, null, false, false));
            await Assert.ThrowsAsync<CmisInvalidArgumentException>(() => service.GetObjectByPath(Repo, "relative/path", null, false, null, null, false, false));
        }

        [Fact]
        public async Task FaultWithoutDetailReachesTheCallerAsFaultException()
        {
            // The listener answers exactly one request with HTTP 500 and a SOAP fault that has no
            // detail element. MapException then sees no detail and rethrows the FaultException
            // itself, whose Message is the faultstring.
            using (var listener = new HttpListener())
            {
                string url = "http://127.0.0.1:" + Solmeren.Tests.Edk.EdkStandInServerFixture.FreePort() + "/";
                listener.Prefixes.Add(url);
                listener.Start();
                Task answered = listener.GetContextAsync().ContinueWith(context =>
                {
                    byte[] fault = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault>"
                        + "<faultcode>s:Server</faultcode><faultstring>No detail</faultstring></s:Fault></s:Body></s:Envelope>");
                    HttpListenerResponse response = context.Result.Response;
                    response.StatusCode = 500;
                    response.ContentType = "text/xml; charset=utf-8";
                    response.Close(fault, false);
                });
                // A plain BasicHttpBinding with an empty configuration is enough, since the
                // listener checks no credentials.
                var service = new CmisWcfBinding(new CmisClientFactory(new CmisConfiguration())).GetService<IRepositoryService>(new BasicHttpBinding(), new EndpointAddress(url));

                FaultException error = await Assert.ThrowsAsync<FaultException>(() => service.GetRepositories());
                Assert.Equal("No detail", error.Message);
                // Awaiting the response task surfaces any error from the listener's continuation
                // before the listener is disposed.
                await answered;
            }
        }

        [Fact]
        public async Task FaultWithAnotherDetailReachesTheCallerAsIs()
        {
            // Mono's WCF itself refuses a detail that no fault contract declares, so the invoker gets the fault directly.
            var fault = new FaultException(MessageFault.CreateFault(FaultCode.CreateReceiverFaultCode("Server", ""), new FaultReason("Out of disk space"), "disk full"), "urn:example:fault");

            // func throws before returning a task, so InvokeAsync turns the exception into a
            // faulted task. Casting the null channel gives a null ICommunicationObject, which
            // CloseOrAbortServiceChannel skips. The detail is a string, not a CMIS fault element,
            // so MapException returns the same instance, which Assert.Same verifies.
            FaultException error = await Assert.ThrowsAsync<FaultException>(() => new Invoker<object>(null).InvokeAsync<object>(() => throw fault));
            Assert.Same(fault, error);
        }

        [Fact]
        public async Task WrongCredentialsAreRefused()
        {
            // The wrong password makes the server reject the request at the HTTP level, before any
            // CMIS operation runs.
            var service = Service<IRepositoryService>("wrong");

            // HTTP 401 from the stand-in: Mono's WCF raises WebException, .NET MessageSecurityException.
            var refused = await Assert.ThrowsAnyAsync<Exception>(() => service.GetRepositories());
            Assert.True(refused is WebException || refused is System.ServiceModel.Security.MessageSecurityException, refused.ToString());
        }
    }
}
