/*
 * Round-trip tests for the CMIS XML message serializer. Each test builds a request or response,
 * writes it into a string with CmisSerializerWriter and reads it back with CmisSerializerReader.
 * It then checks that the reader returns the same message type with the chosen values intact.
 * RoundTrip chains Write and Read, which share no state. The last test feeds hand-written XML
 * instead, to check the error raised for a missing required element.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Constants;
using Solmeren.Cmis.XmlSerializer.Message;
using Xunit;

namespace Solmeren.Tests.Cmis
{
    /// <summary>
    /// The writer and the reader both serve requests and responses, so each message is written
    /// with WriteMessage and read back with ReadMessage.
    /// </summary>
    public class CmisXmlSerializerTests
    {
        /// <summary>
        /// The messaging namespace serves both to build the hand-written reply and to form the
        /// expected error text.
        /// </summary>
        private const string MessageNamespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/";

        /// <summary>
        /// The builder is read only after the using block, because disposing the writer flushes its
        /// buffer; reading it earlier could give partial XML. Omitting the declaration leaves just
        /// the message element.
        /// </summary>
        private static string Write(IMessage message)
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new CmisSerializerWriter().WriteMessage(writer, message);
            }
            return xml.ToString();
        }

        private static IMessage Read(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                var message = new CmisSerializerReader(new CmisIdValidator()).ReadMessage(reader);
                // The reader consumes the message's closing tag, so the caller can go on reading.
                Assert.True(reader.EOF, "left on " + reader.NodeType + " " + reader.LocalName);
                return message;
            }
        }

        /// <summary>
        /// Assert.IsType fails unless the reader produced exactly T, not a subtype or another
        /// message type, and it returns the result typed as T so tests can read its members
        /// directly.
        /// </summary>
        private static T RoundTrip<T>(T message) where T : IMessage => Assert.IsType<T>(Read(Write(message)));

        /// <summary>
        /// Builds object info with the two properties the tests read back: cmis:objectId, which
        /// becomes Id, and cmis:name, which Name reads.
        /// </summary>
        private static ObjectInfo Info(string id, string name) => new ObjectInfo(new IProperty[]
        {
            new PropertyId(new PropertyIdDefinition { Id = CmisProperties.ObjectId }, new[] { id }),
            new PropertyString(new PropertyStringDefinition { Id = CmisProperties.Name }, new[] { name }),
        });

        /// <summary>
        /// The collection initializer calls Add, which keys the property by its definition id, so
        /// the indexer finds it under cmis:name.
        /// </summary>
        private static PropertyDictionary Properties(string name) =>
            new PropertyDictionary { new PropertyString(new PropertyStringDefinition { Id = CmisProperties.Name }, new[] { name }) };

        private static string Name(IObjectInfo info) => info.Properties[CmisProperties.Name].FirstValueAsString;

        [Fact]
        public void RepositoryMessagesRoundTrip()
        {
            Assert.Equal("repo", RoundTrip(new GetRepositoryInfoRequest("repo")).RepositoryId.Id);

            // The response enumerates its repositories, so Assert.Single checks that exactly one
            // came back before its id and name are compared.
            var repositories = RoundTrip(new GetRepositoriesResponse(new[] { new RepositoryInfo { Id = "repo", Name = "Main" } }));
            var repository = Assert.Single(repositories);
            Assert.Equal("repo", repository.Id);
            Assert.Equal("Main", repository.Name);
            Assert.Equal("Main", RoundTrip(new GetRepositoryInfoResponse(new RepositoryInfo { Id = "repo", Name = "Main", RootFolderId = "root", CmisVersionSupported = "1.1", Capabilities = new RepositoryCapabilities { AclCapability = CapabilityAcl.Manage } })).Name);
            // When no count is given, NumItems reads back as null rather than zero.
            Assert.Null(RoundTrip(new GetTypeChildrenResponse(new ITypeDefinition[0], false, null, null)).NumItems);
        }

        [Fact]
        public void NavigationMessagesRoundTrip()
        {
            var children = RoundTrip(new GetChildrenRequest("repo", "root", "cmis:name", null, true, IncludeRelationships.Both, null, null, 10, 5, null));
            Assert.Equal("root", children.FolderId.Id);
            Assert.Equal(IncludeRelationships.Both, children.IncludeRelationships);
            Assert.Equal(10, children.MaxItems);

            // The reply indexes like a list, so childrenReply[0] is the single child that
            // Assert.Single returned, and its path segment must survive alongside the object.
            var childrenReply = RoundTrip(new GetChildrenResponse(new[] { new ObjectInFolder(Info("doc-1", "a.txt"), "a.txt", null) }, true, 7, null));
            Assert.Equal("doc-1", Assert.Single(childrenReply).Object.Id);
            Assert.Equal("a.txt", childrenReply[0].PathSegment);
            Assert.True(childrenReply.HasMoreItems);

            var checkedOut = RoundTrip(new GetCheckedOutDocsRequest("repo", "root", "*", "cmis:name", false, IncludeRelationships.Source, "cmis:none", 20, 2));
            Assert.Equal("root", checkedOut.FolderId.Id);
            Assert.Equal(IncludeRelationships.Source, checkedOut.IncludeRelationships);
            Assert.Equal(2, checkedOut.SkipCount);

            var checkedOutReply = RoundTrip(new GetCheckedOutDocsResponse(new[] { Info("pwc-1", "b.txt") }, false, 1));
            Assert.Equal("pwc-1", Assert.Single(checkedOutReply).Id);
            Assert.Equal(1, checkedOutReply.NumItems);
        }

        [Fact]
        public void ObjectMessagesRoundTrip()
        {
            // The declared length of 5 matches the five bytes of "hello"; reading the stream after
            // the round trip shows that the bytes themselves travel in the XML.
            var content = new ContentStream(Encoding.UTF8.GetBytes("hello"), "a.txt", 5, "text/plain", null);
            var create = RoundTrip(new CreateDocumentRequest("repo", Properties("a.txt"), "root", content, VersioningState.CheckedOut, null, null, null));
            Assert.Equal("a.txt", create.Properties[CmisProperties.Name].FirstValueAsString);
            Assert.Equal(VersioningState.CheckedOut, create.VersioningState);
            Assert.Equal("hello", new StreamReader(create.ContentStream.Stream).ReadToEnd());

            Assert.Equal("a.txt", Name(RoundTrip(new GetObjectResponse(Info("doc-1", "a.txt")))));
            // The string "doc-1" is converted implicitly to an ObjectId in the array.
            Assert.Equal("doc-1", Assert.Single(RoundTrip(new DeleteTreeResponse(new ObjectId[] { "doc-1" }, null))).Id);
            // This constructor overload also takes policy ids and renditions, which are checked
            // after reading; the properties come from Info so the id and name stay the same.
            var described = new ObjectInfo(Info("doc-1", "a.txt").Properties.Values, null, null, null, null, new[] { "pol-1" }, new[] { new Rendition("s-1", "image/png", 1, "cmis:thumbnail") }, null);
            var read = RoundTrip(new GetObjectResponse(described));
            Assert.Equal("cmis:thumbnail", Assert.Single(read.Renditions).Kind);
            Assert.Equal(new[] { "pol-1" }, read.PolicyIds);

            var renditions = RoundTrip(new GetRenditionsRequest("repo", "doc-1", "image/*", 3, null));
            Assert.Equal("image/*", renditions.RenditionFilter);

            // Height and Width are set through the initializer, while Title is left unset and is
            // expected to read back as null, so an absent optional value does not turn into an
            // empty string.
            var renditionsReply = new GetRenditionsResponse { new Rendition("s-1", "image/png", 1024, "cmis:thumbnail") { Height = 32, Width = 48 } };
            var rendition = Assert.Single(RoundTrip(renditionsReply));
            Assert.Equal("s-1", rendition.StreamId);
            Assert.Equal("image/png", rendition.MimeType);
            Assert.Equal(1024, rendition.Length);
            Assert.Equal("cmis:thumbnail", rendition.Kind);
            Assert.Equal(48, rendition.Width);
            Assert.Null(rendition.Title);
        }

        [Fact]
        public void VersioningMessagesRoundTrip()
        {
            Assert.Equal("doc-1", RoundTrip(new CheckOutRequest("repo", "doc-1")).ObjectId.Id);
            Assert.Equal("pwc-1", RoundTrip(new CheckOutResponse("pwc-1")).Id);
            Assert.Equal("pwc-1", RoundTrip(new CancelCheckOutRequest("repo", "pwc-1")).ObjectId);
            // Responses without content are checked only for coming back as the same type.
            RoundTrip(new CancelCheckOutResponse());

            var content = new ContentStream(Encoding.UTF8.GetBytes("v2"), "a.txt", 2, "text/plain", null);
            var checkIn = RoundTrip(new CheckInRequest("repo", "pwc-1", true, Properties("a.txt"), content, "second", new[] { "pol-1" }, null, null));
            Assert.True(checkIn.Major);
            Assert.Equal("second", checkIn.CheckinComment);
            Assert.Equal("a.txt", checkIn.Properties[CmisProperties.Name].FirstValueAsString);
            Assert.Equal("v2", new StreamReader(checkIn.ContentStream.Stream).ReadToEnd());
            Assert.Equal(new[] { "pol-1" }, checkIn.Policies);
            Assert.Equal("doc-2", RoundTrip(new CheckInResponse("doc-2")).Id);

            var versions = RoundTrip(new GetAllVersionsResponse(new[] { Info("doc-2", "a.txt"), Info("doc-1", "a.txt") }));
            // The versions must come back in the order they were written, here "doc-2" before
            // "doc-1".
            Assert.Equal(new[] { "doc-2", "doc-1" }, versions.Select(v => v.Id));
        }

        [Fact]
        public void DiscoveryMessagesRoundTrip()
        {
            var query = RoundTrip(new QueryRequest("repo", "SELECT * FROM cmis:document", true, null, null, null, 50, null, null));
            Assert.Equal("SELECT * FROM cmis:document", query.Statement);
            Assert.True(query.SearchAllVersions);
            Assert.Equal(50, query.MaxItems);

            var results = RoundTrip(new QueryResponse(new[] { Info("doc-1", "a.txt") }, true, 3, null));
            Assert.Equal("a.txt", Name(Assert.Single(results)));
            Assert.True(results.HasMoreItems);
            Assert.Equal(3, results.NumItems);
        }

        [Fact]
        public void MultiFilingMessagesRoundTrip()
        {
            var add = RoundTrip(new AddObjectToFolderRequest("repo", "doc-1", "folder-2", true, null));
            Assert.Equal("folder-2", add.FolderId.Id);
            Assert.True(add.AllVersions);
            RoundTrip(new AddObjectToFolderResponse(null));

            var remove = RoundTrip(new RemoveObjectFromFolderRequest("repo", "doc-1", "folder-2", null));
            Assert.Equal("doc-1", remove.ObjectId.Id);
            Assert.Equal("folder-2", remove.FolderId.Id);
            RoundTrip(new RemoveObjectFromFolderResponse(null));
        }

        [Fact]
        public void AclMessagesRoundTrip()
        {
            // The entries to add are passed as an Acl and the removal list is null; after reading,
            // the one entry keeps its principal and permission, and propagation reads back as
            // Propagate.
            var apply = RoundTrip(new ApplyAclRequest("repo", "doc-1", new Acl(new[] { new Ace("alice", new[] { "cmis:read" }) }), null, AclPropagation.Propagate, null));
            var ace = Assert.Single(apply.AddAces.Aces);
            Assert.Equal("alice", ace.Principal.PrincipalId);
            Assert.Equal(new[] { "cmis:read" }, ace.Permissions);
            Assert.Equal(AclPropagation.Propagate, apply.AclPropagation);

            var acl = RoundTrip(new GetAclResponse(new[] { new Ace("bob", new[] { "cmis:all" }) }, true, null));
            Assert.Equal("bob", Assert.Single(acl.Aces).Principal.PrincipalId);
            Assert.True(acl.IsExact);
        }

        [Fact]
        public void PolicyMessagesRoundTrip()
        {
            var create = RoundTrip(new CreatePolicyRequest("repo", Properties("retention"), "root", new[] { "pol-0" }, null, null));
            Assert.Equal("retention", create.Properties[CmisProperties.Name].FirstValueAsString);
            Assert.Equal("root", create.FolderId.Id);
            Assert.Equal(new[] { "pol-0" }, create.Policies);
            Assert.Equal("pol-1", RoundTrip(new CreatePolicyResponse("pol-1")).Id);

            var apply = RoundTrip(new ApplyPolicyRequest("repo", "pol-1", "doc-1"));
            Assert.Equal("pol-1", apply.PolicyId.Id);
            Assert.Equal("doc-1", apply.ObjectId.Id);
            RoundTrip(new ApplyPolicyResponse());

            var remove = RoundTrip(new RemovePolicyRequest("repo", "pol-1", "doc-1"));
            Assert.Equal("pol-1", remove.PolicyId.Id);
            RoundTrip(new RemovePolicyResponse());

            Assert.Equal("cmis:name", RoundTrip(new GetAppliedPoliciesRequest("repo", "doc-1", "cmis:name")).Filter);
            var applied = RoundTrip(new GetAppliedPoliciesResponse(new[] { Info("pol-1", "retention") }));
            Assert.Equal("pol-1", Assert.Single(applied).Id);
        }

        [Fact]
        public void RelationshipMessagesRoundTrip()
        {
            var request = RoundTrip(new GetObjectRelationshipsRequest("repo", "doc-1", true, RelationshipDirection.Either, "cmis:relationship", null, null, 10, null));
            Assert.Equal(RelationshipDirection.Either, request.RelationshipDirection);
            Assert.Equal("cmis:relationship", request.TypeId);

            var reply = RoundTrip(new GetObjectRelationshipsResponse(new[] { Info("rel-1", "link") }, false, 1, null));
            Assert.Equal("rel-1", Assert.Single(reply).Id);
            Assert.Equal(1, reply.NumItems);
        }

        [Fact]
        public void ReplyWithoutRequiredElementRaisesTheResourceText()
        {
            // The reply carries only contentCopied and leaves out the required objectId element,
            // all on one line.
            var xml = "<cmism:checkOutResponse xmlns:cmism=\"" + MessageNamespace + "\"><cmism:contentCopied>true</cmism:contentCopied></cmism:checkOutResponse>";

            var error = Assert.Throws<XmlException>(() => Read(xml));

            // The expected message names the missing element and its namespace. The line number is
            // 1 because the whole reply sits on one line, which shows that the reader reports
            // where it failed.
            Assert.StartsWith("objectId from namespace " + MessageNamespace + " expected.", error.Message);
            Assert.Equal(1, error.LineNumber);
        }
    }
}
