// Stands in for a CMIS 1.1 repository behind the stand-in server: one in-memory repository
// ("repo") with the base types, a root folder and everything the CMIS services create in it.
// Each request message is carried out here and answered with the matching response message;
// a missing object, a bad argument or a broken rule raises a CmisFaultException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Stubs.CmisServer
{
    public sealed class CmisFaultException : Exception
    {
        public CmisFaultException(ServiceException type, string message)
            : base(message)
        {
            Type = type;
        }

        public ServiceException Type { get; }
    }

    public sealed partial class CmisStandInRepository
    {
        public const string RepositoryId = "repo";
        public const string RootFolderId = "root";

        private const string Document = "cmis:document", Folder = "cmis:folder", Relationship = "cmis:relationship", Policy = "cmis:policy", Item = "cmis:item";

        /// <summary>
        /// A new instance holds only the root folder and the five base types, and nothing outlives
        /// the instance. A CMIS repository keeps its objects across connections.
        /// </summary>
        private readonly Dictionary<string, Entry> objects = new Dictionary<string, Entry>();
        private readonly Dictionary<string, ITypeDefinition> types = new Dictionary<string, ITypeDefinition>();
        private readonly List<(string Id, ChangeEvent Event)> changeLog = new List<(string, ChangeEvent)>();
        private readonly string repositoryId, rootFolderId;
        private int lastId;

        /// <summary>With <paramref name="edk"/> the repository speaks the Edk extension (CmisStandInRepository.Edk.cs).</summary>
        public CmisStandInRepository(bool edk = false)
        {
            this.edk = edk;
            repositoryId = edk ? EdkRepositoryId : RepositoryId;
            rootFolderId = edk ? EdkRootFolderId : RootFolderId;
            AddBaseType(new DocumentTypeDefinition { IsVersionable = true, ContentStreamAllowed = ContentStreamAllowed.Allowed }, Document, BaseTypeId.CmisDocument, true);
            AddBaseType(new FolderTypeDefinition(), Folder, BaseTypeId.CmisFolder, true);
            AddBaseType(new RelationshipTypeDefinition(), Relationship, BaseTypeId.CmisRelationship, false);
            AddBaseType(new PolicyTypeDefinition(), Policy, BaseTypeId.CmisPolicy, true);
            AddBaseType(new ItemTypeDefinition(), Item, BaseTypeId.CmisItem, true);
            objects[rootFolderId] = new Entry { Id = rootFolderId, TypeId = Folder, BaseType = Folder, Name = "" };
        }

        private sealed class Entry
        {
            public string Id, TypeId, BaseType, Name, CheckinComment, VersionSeriesId, VersionLabel, MimeType, FileName;
            public int ChangeToken = 1;
            public DateTime Created = DateTime.UtcNow, Modified = DateTime.UtcNow;
            public byte[] Content;
            public bool IsLatest = true, IsMajor = true, IsPwc;
            public readonly List<string> Parents = new List<string>();
            public readonly List<string> Policies = new List<string>();
            public readonly List<IAce> Aces = new List<IAce>();
            public readonly Dictionary<string, IProperty> Extra = new Dictionary<string, IProperty>();
        }

        /// <summary>Carries out one request and returns its response.</summary>
        public IMessage Execute(IMessage request, string user = null)
        {
            var based = request as RequestMessageBase;
            if (based != null && based.RepositoryId?.Id != repositoryId)
            {
                throw new CmisFaultException(ServiceException.InvalidArgument, "Unknown repository: " + based.RepositoryId + ".");
            }

            IMessage edkResult = edk ? ExecuteEdk(request, user) : null;
            if (edkResult != null) return edkResult;

            // The user argument reaches only the Edk requests, and no case below checks it against
            // the stored ACEs. A CMIS repository refuses an operation the user lacks permission
            // for.
            switch (request)
            {
                // repository service
                case GetRepositoriesRequest r:
                    return new GetRepositoriesResponse(new[] { new RepositoryInfo { Id = repositoryId, Name = "Stand-in repository" } });
                case GetRepositoryInfoRequest r:
                    return new GetRepositoryInfoResponse(RepositoryInfo());
                case GetTypeChildrenRequest r:
                {
                    if (r.TypeId != null) Type(r.TypeId);
                    var all = types.Values.Where(t => t.ParentTypeId == r.TypeId).ToList();
                    var page = Page(all, r.MaxItems, r.SkipCount);
                    return new GetTypeChildrenResponse(page, r.SkipCount.GetValueOrDefault() + page.Count < all.Count, all.Count, null);
                }
                case GetTypeDescendantsRequest r:
                {
                    if (r.TypeId != null) Type(r.TypeId);
                    if (r.Depth == 0) throw Invalid("depth must not be 0.");
                    return new GetTypeDescendantsResponse(TypeTree(r.TypeId, r.Depth ?? -1));
                }
                case GetTypeDefinitionRequest r:
                    return new GetTypeDefinitionResponse(Type(r.TypeId));
                case CreateTypeRequest r:
                {
                    if (r.Type?.Id == null || types.ContainsKey(r.Type.Id)) throw Invalid("The type id is missing or already in use.");
                    if (r.Type.ParentTypeId == null || !types.ContainsKey(r.Type.ParentTypeId)) throw Invalid("Unknown parent type: " + r.Type.ParentTypeId + ".");
                    if (types[r.Type.ParentTypeId].BaseTypeId != r.Type.BaseTypeId) throw Constraint("The base type differs from the parent's.");
                    types[r.Type.Id] = r.Type;
                    return new CreateTypeResponse(r.Type);
                }
                case UpdateTypeRequest r:
                {
                    ITypeDefinition old = Type(r.Type?.Id);
                    if (old.ParentTypeId == null) throw Constraint("A base type cannot be changed.");
                    var type = (TypeDefinitionBase)r.Type;
                    type.ParentTypeId = old.ParentTypeId;
                    type.BaseTypeId = old.BaseTypeId;
                    types[type.Id] = type;
                    return new UpdateTypeResponse(type);
                }
                case DeleteTypeRequest r:
                {
                    ITypeDefinition type = Type(r.TypeId);
                    if (type.ParentTypeId == null) throw Constraint("A base type cannot be deleted.");
                    if (types.Values.Any(t => t.ParentTypeId == type.Id) || objects.Values.Any(e => e.TypeId == type.Id)) throw Constraint("The type has subtypes or objects.");
                    types.Remove(type.Id);
                    return new DeleteTypeResponse(null);
                }

                // navigation service
                case GetChildrenRequest r:
                {
                    Entry folder = Object(r.FolderId, Folder);
                    var all = Children(folder.Id).ToList();
                    var page = Page(all, r.MaxItems, r.SkipCount).Select(e => (IObjectInFolder)new ObjectInFolder(Info(e, r.Filter, r.IncludeAllowableActions, r.IncludeRelationships), r.IncludePathSegment == true ? e.Name : null, null)).ToList();
                    return new GetChildrenResponse(page, r.SkipCount.GetValueOrDefault() + page.Count < all.Count, all.Count, null);
                }
                case GetDescendantsRequest r:
                    return new GetDescendantsResponse(Tree(Object(r.FolderId, Folder), r.Depth, false, r.Filter, r.IncludeAllowableActions, r.IncludeRelationships, r.IncludePathSegment));
                case GetFolderTreeRequest r:
                    return new GetFolderTreeResponse(Tree(Object(r.FolderId, Folder), r.Depth, true, r.Filter, r.IncludeAllowableActions, r.IncludeRelationships, r.IncludePathSegment));
                case GetFolderParentRequest r:
                {
                    Entry folder = Object(r.FolderId, Folder);
                    if (folder.Id == rootFolderId) throw Invalid("The root folder has no parent.");
                    return new GetFolderParentResponse(Info(objects[folder.Parents[0]], r.Filter));
                }
                case GetObjectParentsRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    if (entry.BaseType == Folder) throw Invalid("Use getFolderParent for a folder.");
                    return new GetObjectParentsResponse(entry.Parents.Select(p => (IObjectParent)new ObjectParent(Info(objects[p], r.Filter, r.IncludeAllowableActions, r.IncludeRelationships), r.IncludeRelativePathSegment == true ? entry.Name : null, null)).ToList());
                }
                case GetCheckedOutDocsRequest r:
                {
                    Entry folder = r.FolderId == null ? null : Object(r.FolderId, Folder);
                    var all = objects.Values.Where(e => e.IsPwc && (folder == null || Series(e.VersionSeriesId).Any(v => v.Parents.Contains(folder.Id)))).OrderBy(e => e.Name, StringComparer.Ordinal).ToList();
                    var page = Page(all, r.MaxItems, r.SkipCount).Select(e => (IObjectInfo)Info(e, r.Filter, r.IncludeAllowableActions, r.IncludeRelationships)).ToList();
                    return new GetCheckedOutDocsResponse(page, r.SkipCount.GetValueOrDefault() + page.Count < all.Count, all.Count);
                }

                // object service
                case CreateDocumentRequest r:
                {
                    Entry document = Create(r.Properties, Document, r.FolderId?.Id, r.Policies, r.AddAces);
                    SetContent(document, r.ContentStream);
                    document.VersionSeriesId = NewId(Document);
                    document.IsMajor = r.VersioningState != VersioningState.Minor;
                    document.VersionLabel = r.VersioningState == VersioningState.Minor ? "0.1" : "1.0";
                    if (r.VersioningState == VersioningState.CheckedOut)
                    {
                        document.IsPwc = true;
                        document.IsLatest = false;
                        document.VersionLabel = null;
                    }

                    return new CreateDocumentResponse(document.Id, null);
                }
                case CreateDocumentFromSourceRequest r:
                {
                    Entry source = Object(r.SourceId, Document);
                    var properties = new PropertyDictionary();
                    properties.Add(IdProperty("cmis:objectTypeId", source.TypeId));
                    properties.Add(StringProperty("cmis:name", source.Name));
                    foreach (IProperty property in source.Extra.Values.Concat(r.Properties?.Values ?? Enumerable.Empty<IProperty>()))
                    {
                        properties[property.Id] = property;
                    }

                    Entry document = Create(properties, Document, r.FolderId?.Id, r.Policies, r.AddAces);
                    document.Content = source.Content;
                    document.MimeType = source.MimeType;
                    document.FileName = source.FileName;
                    document.VersionSeriesId = NewId(Document);
                    document.IsMajor = r.VersioningState != VersioningState.Minor;
                    document.VersionLabel = r.VersioningState == VersioningState.Minor ? "0.1" : "1.0";
                    return new CreateDocumentFromSourceResponse(document.Id, null);
                }
                case CreateFolderRequest r:
                    if (r.FolderId == null) throw Invalid("A folder needs a parent folder.");
                    return new CreateFolderResponse(Create(r.Properties, Folder, r.FolderId?.Id, r.Policies, r.AddAces).Id, null);
                case CreateRelationshipRequest r:
                {
                    string sourceId = r.Properties?.Values.FirstOrDefault(p => p.Id == "cmis:sourceId")?.FirstValueAsString;
                    string targetId = r.Properties?.Values.FirstOrDefault(p => p.Id == "cmis:targetId")?.FirstValueAsString;
                    if (sourceId == null || targetId == null) throw Invalid("cmis:sourceId and cmis:targetId are required.");
                    Object(sourceId);
                    Object(targetId);
                    return new CreateRelationshipResponse(Create(r.Properties, Relationship, null, r.Policies, r.AddAces).Id, null);
                }
                case CreatePolicyRequest r:
                    return new CreatePolicyResponse(Create(r.Properties, Policy, r.FolderId?.Id, r.Policies, r.AddAces).Id);
                case CreateItemRequest r:
                    return new CreateItemResponse(Create(r.Properties, Item, r.FolderId?.Id, null, r.AddAces).Id, null);
                case GetAllowableActionsRequest r:
                    return new GetAllowableActionsResponse(AllowableActions(Object(r.ObjectId)));
                case GetPropertiesRequest r:
                    return new GetPropertiesResponse(Properties(Object(r.ObjectId), r.Filter));
                case GetRenditionsRequest r:
                    Object(r.ObjectId);
                    return new GetRenditionsResponse(); // this repository keeps no renditions
                case GetObjectRequest r:
                    return new GetObjectResponse(Info(Object(r.ObjectId), r.Filter, r.IncludeAllowableActions, r.IncludeRelationships, r.IncludePolicyIds, r.IncludeAcl));
                case GetObjectByPathRequest r:
                    return new GetObjectByPathResponse(Info(ByPath(r.Path, edk && CreatesMissingFolders(r)), r.Filter, r.IncludeAllowableActions, r.IncludeRelationships, r.IncludePolicyIds, r.IncludeAcl));
                case GetContentStreamRequest r:
                {
                    Entry document = Object(r.ObjectId, Document);
                    if (document.Content == null) throw Constraint("The document has no content stream.");
                    if (r.StreamId != null) throw Invalid("Unknown stream id: " + r.StreamId + ".");
                    long offset = Math.Min(r.Offset ?? 0, document.Content.Length);
                    long length = Math.Min(r.Length ?? long.MaxValue, document.Content.Length - offset);
                    var bytes = new byte[length];
                    Array.Copy(document.Content, offset, bytes, 0, length);
                    return new GetContentStreamResponse(new ContentStream(new MemoryStream(bytes), document.FileName, length, document.MimeType));
                }
                case UpdatePropertiesRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    CheckToken(entry, r.ChangeToken);
                    Update(entry, r.Properties);
                    return new UpdatePropertiesResponse(new ObjectId(entry.Id), Token(entry), null);
                }
                case BulkUpdatePropertiesRequest r:
                {
                    var updated = new List<IObjectIdChangeToken>();
                    foreach (IObjectIdChangeToken item in r.BulkUpdateData.ObjectIdAndChangeToken)
                    {
                        // Objects that cannot be updated are left out of the result.
                        try
                        {
                            Entry entry = Object(item.Id.Id);
                            CheckToken(entry, item.ChangeToken);
                            Update(entry, r.BulkUpdateData.Properties);
                            updated.Add(new ObjectIdChangeToken(new ObjectId(entry.Id), Token(entry), null));
                        }
                        catch (CmisFaultException)
                        {
                        }
                    }

                    return new BulkUpdatePropertiesResponse(updated, null);
                }
                case MoveObjectRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    Entry target = Object(r.TargetFolderId, Folder);
                    if (!entry.Parents.Contains(r.SourceFolderId.Id)) throw Invalid("The object is not in the source folder.");
                    if (entry.BaseType == Folder && (target.Id == entry.Id || Ancestors(target).Contains(entry.Id))) throw Constraint("A folder cannot move into itself.");
                    CheckName(target.Id, entry.Name, entry);
                    entry.Parents[entry.Parents.IndexOf(r.SourceFolderId.Id)] = target.Id;
                    Changed(entry);
                    return new MoveObjectResponse(entry.Id, null);
                }
                case DeleteObjectRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    if (entry.Id == rootFolderId) throw Constraint("The root folder cannot be deleted.");
                    if (entry.BaseType == Folder && Children(entry.Id).Any()) throw Constraint("The folder is not empty.");
                    if (entry.BaseType == Document && r.AllVersions != false && !entry.IsPwc)
                    {
                        foreach (Entry version in Series(entry.VersionSeriesId).ToList()) Delete(version);
                    }
                    else
                    {
                        Delete(entry);
                    }

                    return new DeleteObjectResponse(null);
                }
                case DeleteTreeRequest r:
                {
                    Entry folder = Object(r.FolderId, Folder);
                    if (folder.Id == rootFolderId) throw Constraint("The root folder cannot be deleted.");
                    DeleteTree(folder, r.UnfileObjects ?? UnfileObject.Delete);
                    // The list of objects that failed to delete is always empty in this stub,
                    // whose removals cannot fail part-way. A CMIS repository lists there each
                    // object its deleteTree could not remove.
                    return new DeleteTreeResponse(new ObjectId[0], null);
                }
                case SetContentStreamRequest r:
                {
                    Entry document = Object(r.ObjectId, Document);
                    CheckToken(document, r.ChangeToken);
                    if (document.Content != null && r.OverwriteFlag == false) throw new CmisFaultException(ServiceException.ContentAlreadyExists, "The document already has content.");
                    SetContent(document, r.ContentStream);
                    Changed(document);
                    return new SetContentStreamResponse(new ObjectId(document.Id), Token(document), null);
                }
                case AppendContentStreamRequest r:
                {
                    Entry document = Object(r.ObjectId, Document);
                    CheckToken(document, r.ChangeToken);
                    byte[] previous = document.Content ?? new byte[0];
                    SetContent(document, r.ContentStream);
                    document.Content = previous.Concat(document.Content ?? new byte[0]).ToArray();
                    Changed(document);
                    return new AppendContentStreamResponse(new ObjectId(document.Id), Token(document), null);
                }
                case DeleteContentStreamRequest r:
                {
                    Entry document = Object(r.ObjectId, Document);
                    CheckToken(document, r.ChangeToken);
                    document.Content = null;
                    document.MimeType = document.FileName = null;
                    Changed(document);
                    return new DeleteContentStreamResponse(new ObjectId(document.Id), Token(document), null);
                }

                // versioning service
                case CheckOutRequest r:
                {
                    Entry document = Object(r.ObjectId, Document);
                    if (document.IsPwc || Series(document.VersionSeriesId).Any(v => v.IsPwc)) throw new CmisFaultException(ServiceException.Versioning, "The document is already checked out.");
                    var pwc = new Entry { Id = NewId(Document), TypeId = document.TypeId, BaseType = Document, Name = document.Name, VersionSeriesId = document.VersionSeriesId, IsPwc = true, IsLatest = false, Content = document.Content, MimeType = document.MimeType, FileName = document.FileName };
                    pwc.Aces.AddRange(document.Aces);
                    foreach (var pair in document.Extra) pwc.Extra.Add(pair.Key, pair.Value);
                    objects[pwc.Id] = pwc;
                    Changed(pwc);
                    return new CheckOutResponse(pwc.Id);
                }
                case CancelCheckOutRequest r:
                {
                    Entry pwc = Object(r.ObjectId, Document);
                    if (!pwc.IsPwc) throw new CmisFaultException(ServiceException.Versioning, "The object is not a private working copy.");
                    Delete(pwc);
                    return new CancelCheckOutResponse();
                }
                case CheckInRequest r:
                {
                    Entry pwc = Object(r.ObjectId, Document);
                    if (!pwc.IsPwc) throw new CmisFaultException(ServiceException.Versioning, "The object is not a private working copy.");
                    Entry previous = Series(pwc.VersionSeriesId).FirstOrDefault(v => v.IsLatest);
                    string[] label = (previous?.VersionLabel ?? "0.0").Split('.');
                    int major = int.Parse(label[0], CultureInfo.InvariantCulture), minor = int.Parse(label[1], CultureInfo.InvariantCulture);
                    pwc.IsMajor = r.Major != false;
                    pwc.VersionLabel = pwc.IsMajor ? (major + 1) + ".0" : major + "." + (minor + 1);
                    pwc.IsPwc = false;
                    pwc.IsLatest = true;
                    pwc.CheckinComment = r.CheckinComment;
                    if (previous != null)
                    {
                        previous.IsLatest = false;
                        pwc.Parents.AddRange(previous.Parents.Except(pwc.Parents));
                        previous.Parents.Clear();
                    }

                    if (r.Properties != null) Update(pwc, r.Properties);
                    if (r.ContentStream != null) SetContent(pwc, r.ContentStream);
                    ApplyAces(pwc, r.AddAces, r.RemoveAces);
                    foreach (string policyId in r.Policies ?? new string[0]) pwc.Policies.Add(Object(policyId, Policy).Id);
                    Changed(pwc);
                    return new CheckInResponse(pwc.Id);
                }
                case GetObjectOfLatestVersionRequest r:
                    return new GetObjectOfLatestVersionResponse(Info(Latest(r.ObjectId, r.Major == true), r.Filter, r.IncludeAllowableActions, r.IncludeRelationships, r.IncludePolicyIds, r.IncludeAcl));
                case GetPropertiesOfLatestVersionRequest r:
                    return new GetPropertiesOfLatestVersionResponse(Properties(Latest(r.ObjectId, r.Major == true), r.Filter));
                case GetAllVersionsRequest r:
                {
                    var versions = Series(SeriesOf(r.ObjectId)).OrderByDescending(v => v.IsPwc).ThenByDescending(Number).ToList();
                    if (versions.Count == 0) throw NotFound(r.ObjectId);
                    return new GetAllVersionsResponse(versions.Select(v => (IObjectInfo)Info(v, r.Filter, r.IncludeAllowableActions)).ToList());
                }

                // discovery service
                case QueryRequest r:
                    return Query(r);
                case GetContentChangesRequest r:
                {
                    int from = string.IsNullOrEmpty(r.ChangeLogToken) ? 0 : int.Parse(r.ChangeLogToken, CultureInfo.InvariantCulture);
                    if (from < 0 || from > changeLog.Count) throw Invalid("Unknown change log token: " + r.ChangeLogToken + ".");
                    var all = changeLog.Skip(from).ToList();
                    var page = Page(all, r.MaxItems, null);
                    var infos = page.Select(change => (IObjectInfo)new ObjectInfo(objects.TryGetValue(change.Id, out Entry e) && r.IncludeProperties == true
                        ? Info(e, r.Filter, null, null, r.IncludePolicyIds, r.IncludeAcl)
                        : new ObjectInfo(new[] { IdProperty("cmis:objectId", change.Id) })) { ChangeEventInfo = change.Event }).ToList();
                    return new GetContentChangesResponse(infos, (from + page.Count).ToString(CultureInfo.InvariantCulture), page.Count < all.Count, all.Count, null);
                }

                // multi-filing service
                case AddObjectToFolderRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    Entry folder = Object(r.FolderId, Folder);
                    if (entry.BaseType == Folder || entry.BaseType == Relationship) throw Constraint("Only documents, policies and items can be multi-filed.");
                    if (entry.Parents.Contains(folder.Id)) throw Invalid("The object is already in the folder.");
                    CheckName(folder.Id, entry.Name, entry);
                    entry.Parents.Add(folder.Id);
                    Changed(entry);
                    return new AddObjectToFolderResponse(null);
                }
                case RemoveObjectFromFolderRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    if (entry.BaseType == Folder) throw Constraint("A folder cannot be unfiled.");
                    if (r.FolderId == null) entry.Parents.Clear();
                    else if (!entry.Parents.Remove(r.FolderId.Id)) throw Invalid("The object is not in the folder.");
                    Changed(entry);
                    return new RemoveObjectFromFolderResponse(null);
                }

                // ACL service
                case GetAclRequest r:
                    return new GetAclResponse(Object(r.ObjectId).Aces, true, null);
                case ApplyAclRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    ApplyAces(entry, r.AddAces, r.RemoveAces);
                    Changed(entry, ChangeType.Security);
                    return new ApplyAclResponse(entry.Aces, true, null);
                }

                // policy service
                case ApplyPolicyRequest r:
                {
                    Entry policy = Object(r.PolicyId, Policy);
                    Entry entry = Object(r.ObjectId);
                    if (!entry.Policies.Contains(policy.Id)) entry.Policies.Add(policy.Id);
                    Changed(entry, ChangeType.Security);
                    return new ApplyPolicyResponse();
                }
                case RemovePolicyRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    if (!entry.Policies.Remove(r.PolicyId.Id)) throw Invalid("The policy is not applied to the object.");
                    Changed(entry, ChangeType.Security);
                    return new RemovePolicyResponse();
                }
                case GetAppliedPoliciesRequest r:
                    return new GetAppliedPoliciesResponse(Object(r.ObjectId).Policies.Select(p => (IObjectInfo)Info(objects[p], r.Filter)).ToList());

                // relationship service
                case GetObjectRelationshipsRequest r:
                {
                    Entry entry = Object(r.ObjectId);
                    if (r.TypeId != null) Type(r.TypeId);
                    var all = Relationships(entry, r.RelationshipDirection ?? RelationshipDirection.Source)
                        .Where(e => r.TypeId == null || e.TypeId == r.TypeId || (r.IncludeSubRelationshipTypes == true && IsSubtype(e.TypeId, r.TypeId))).ToList();
                    var page = Page(all, r.MaxItems, r.SkipCount).Select(e => (IObjectInfo)Info(e, r.Filter, r.IncludeAllowableActions)).ToList();
                    return new GetObjectRelationshipsResponse(page, r.SkipCount.GetValueOrDefault() + page.Count < all.Count, all.Count, null);
                }
            }

            throw new CmisFaultException(ServiceException.NotSupported, "Not supported: " + request?.GetType().Name + ".");
        }

        private IMessage Query(QueryRequest r)
        {
            // The subset understood: SELECT * | a, b FROM type [WHERE property = 'value' | number]
            Match match = Regex.Match(r.Statement ?? "", @"^\s*SELECT\s+(?<columns>.+?)\s+FROM\s+(?<type>[\w:.-]+)(\s+WHERE\s+(?<property>[\w:.-]+)\s*=\s*('(?<value>(''|[^'])*)'|(?<value>[-\w.:]+)))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success) throw Invalid("Unsupported query: " + r.Statement);
            ITypeDefinition type = types.Values.FirstOrDefault(t => t.QueryName == match.Groups["type"].Value || t.Id == match.Groups["type"].Value)
                ?? throw Invalid("Unknown type in FROM: " + match.Groups["type"].Value + ".");
            string columns = match.Groups["columns"].Value.Trim();
            string filter = columns == "*" ? null : columns;
            string property = match.Groups["property"].Success ? match.Groups["property"].Value : null;
            string value = match.Groups["value"].Value.Replace("''", "'");
            var all = objects.Values
                .Where(e => (e.TypeId == type.Id || IsSubtype(e.TypeId, type.Id)) && !e.IsPwc && (e.BaseType != Document || e.IsLatest || r.SearchAllVersions == true))
                .Where(e => property == null || Properties(e, null).Values.Any(p => (p.QueryName ?? p.Id) == property && p.FirstValueAsString == value))
                .OrderBy(e => e.Name, StringComparer.Ordinal).ToList();
            var page = Page(all, r.MaxItems, r.SkipCount).Select(e => (IObjectInfo)Info(e, filter, r.IncludeAllowableActions, r.IncludeRelationships)).ToList();
            return new QueryResponse(page, r.SkipCount.GetValueOrDefault() + page.Count < all.Count, all.Count, null);
        }

        private RepositoryInfo RepositoryInfo()
        {
            return new RepositoryInfo
            {
                Id = repositoryId,
                Name = "Stand-in repository",
                Description = "In-memory CMIS 1.1 stand-in",
                VendorName = "Stand-in",
                ProductName = "CmisServer stand-in",
                ProductVersion = "1.0",
                RootFolderId = rootFolderId,
                LatestChangeLogToken = changeLog.Count.ToString(CultureInfo.InvariantCulture),
                CmisVersionSupported = "1.1",
                Capabilities = new RepositoryCapabilities
                {
                    AclCapability = CapabilityAcl.Manage,
                    ChangesCapability = CapabilityChanges.ObjectIdsOnly,
                    ContentStreamUpdatesCapability = CapabilityContentStreamUpdates.Anytime,
                    IsGetDescendantsSupported = true,
                    IsGetFolderTreeSupported = true,
                    OrderByCapability = CapabilityOrderBy.None,
                    IsMultifilingSupported = true,
                    IsPwcUpdatableSupported = true,
                    QueryCapability = CapabilityQuery.MetadataOnly,
                    RenditionsCapability = CapabilityRendition.None,
                    IsUnfilingSupported = true,
                    JoinCapability = CapabilityJoin.None,
                },
                PrincipalIdAnonymous = "anonymous",
                PrincipalIdAnyone = "anyone",
            };
        }

        private void AddBaseType(TypeDefinitionBase type, string id, BaseTypeId baseTypeId, bool fileable)
        {
            type.Id = type.LocalName = type.QueryName = type.DisplayName = id;
            type.LocalNamespace = "urn:stand-in";
            type.Description = "Base type " + id;
            type.BaseTypeId = baseTypeId;
            type.IsCreatable = type.IsQueryable = type.IsControllableAcl = type.IsControllablePolicy = type.IsIncludedInSupertypeQuery = true;
            type.IsFileable = fileable;
            types[id] = type;
        }

        private ITypeDefinition Type(string typeId)
        {
            if (typeId == null) throw Invalid("A type id is required.");
            return types.TryGetValue(typeId, out ITypeDefinition type) ? type : throw NotFound(typeId);
        }

        private bool IsSubtype(string typeId, string ancestorId)
        {
            for (string id = types.TryGetValue(typeId, out ITypeDefinition t) ? t.ParentTypeId : null; id != null; id = types[id].ParentTypeId)
            {
                if (id == ancestorId) return true;
            }

            return false;
        }

        private List<ITypeDefinitionContainer> TypeTree(string parentId, long depth)
        {
            return types.Values.Where(t => t.ParentTypeId == parentId).Select(t => (ITypeDefinitionContainer)new ObjectTypeContainer
            {
                TypeDefinition = t,
                Children = depth == 1 ? null : TypeTree(t.Id, depth - 1),
            }).ToList();
        }

        private Entry Object(string id, string baseType = null)
        {
            if (id == null) throw Invalid("An object id is required.");
            if (!objects.TryGetValue(id, out Entry entry)) throw NotFound(id);
            if (baseType != null && entry.BaseType != baseType) throw Invalid(id + " is not a " + baseType + ".");
            return entry;
        }

        /// <summary>With <paramref name="createMissingFolders"/> a segment that is not there becomes a new cmis:folder.</summary>
        private Entry ByPath(string path, bool createMissingFolders = false)
        {
            if (path == null || !path.StartsWith("/", StringComparison.Ordinal)) throw Invalid("The path must start with '/'.");
            Entry entry = objects[rootFolderId];
            foreach (string segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Entry parent = entry;
                entry = entry.BaseType == Folder ? Children(entry.Id).FirstOrDefault(e => e.Name == segment) : null;
                if (entry == null && createMissingFolders && parent.BaseType == Folder)
                {
                    var properties = new PropertyDictionary { IdProperty("cmis:objectTypeId", Folder), StringProperty("cmis:name", segment) };
                    entry = Create(properties, Folder, parent.Id, null, null);
                }

                if (entry == null) throw NotFound(path);
            }

            return entry;
        }

        private Entry Latest(string id, bool major)
        {
            return Series(SeriesOf(id)).Where(v => !v.IsPwc && (!major || v.IsMajor)).OrderByDescending(Number).FirstOrDefault()
                ?? throw NotFound(id);
        }

        /// <summary>Version calls take a version series id; an id of one of its versions is taken too.</summary>
        private string SeriesOf(string id)
        {
            return objects.TryGetValue(id, out Entry entry) ? entry.VersionSeriesId : id;
        }

        /// <summary>Ids are handed out in rising order, so a later version has a larger number.</summary>
        private static int Number(Entry entry)
        {
            return int.Parse(Regex.Match(entry.Id, @"\d+$").Value, CultureInfo.InvariantCulture);
        }

        private IEnumerable<Entry> Series(string versionSeriesId)
        {
            return objects.Values.Where(e => e.VersionSeriesId != null && e.VersionSeriesId == versionSeriesId);
        }

        private IEnumerable<Entry> Children(string folderId)
        {
            return objects.Values.Where(e => e.Parents.Contains(folderId)).OrderBy(e => e.Name, StringComparer.Ordinal);
        }

        private IEnumerable<string> Ancestors(Entry folder)
        {
            for (Entry e = folder; e.Parents.Count > 0; e = objects[e.Parents[0]])
            {
                yield return e.Parents[0];
            }
        }

        private IEnumerable<Entry> Relationships(Entry entry, RelationshipDirection direction)
        {
            return objects.Values.Where(e => e.BaseType == Relationship
                && ((direction != RelationshipDirection.Target && Value(e, "cmis:sourceId") == entry.Id)
                    || (direction != RelationshipDirection.Source && Value(e, "cmis:targetId") == entry.Id)));
        }

        private static string Value(Entry entry, string propertyId)
        {
            return entry.Extra.TryGetValue(propertyId, out IProperty property) ? property.FirstValueAsString : null;
        }

        private List<IObjectInFolderContainer> Tree(Entry folder, long? depth, bool foldersOnly, string filter, bool? includeAllowableActions, IncludeRelationships? includeRelationships, bool? includePathSegment)
        {
            if (depth == 0) throw Invalid("depth must not be 0.");
            return Children(folder.Id).Where(e => !foldersOnly || e.BaseType == Folder).Select(e => (IObjectInFolderContainer)new ObjectInFolderContainer(
                new ObjectInFolder(Info(e, filter, includeAllowableActions, includeRelationships), includePathSegment == true ? e.Name : null, null),
                e.BaseType == Folder && depth != 1 ? Tree(e, depth == null || depth < 0 ? depth : depth - 1, foldersOnly, filter, includeAllowableActions, includeRelationships, includePathSegment) : new List<IObjectInFolderContainer>(),
                null)).ToList();
        }

        private static List<T> Page<T>(IList<T> all, long? maxItems, long? skipCount)
        {
            return all.Skip((int)Math.Min(skipCount ?? 0, int.MaxValue)).Take((int)Math.Min(maxItems ?? int.MaxValue, int.MaxValue)).ToList();
        }

        private Entry Create(IPropertyDictionary properties, string baseType, string folderId, IEnumerable<string> policies, IAcl addAces)
        {
            string typeId = properties?.Values.FirstOrDefault(p => p.Id == "cmis:objectTypeId")?.FirstValueAsString ?? throw Invalid("cmis:objectTypeId is required.");
            ITypeDefinition type = Type(typeId);
            if (type.Id != baseType && !IsSubtype(type.Id, baseType)) throw Constraint(typeId + " is not a " + baseType + " type.");
            if (!type.IsCreatable) throw Constraint(typeId + " is not creatable.");
            string name = properties.Values.FirstOrDefault(p => p.Id == "cmis:name")?.FirstValueAsString;
            if (string.IsNullOrEmpty(name) && baseType != Relationship) throw Invalid("cmis:name is required.");
            var entry = new Entry { Id = NewId(baseType), TypeId = typeId, BaseType = baseType, Name = name };
            if (folderId != null)
            {
                Object(folderId, Folder);
                CheckName(folderId, name, entry);
                entry.Parents.Add(folderId);
            }

            Update(entry, properties);
            foreach (string policyId in policies ?? Enumerable.Empty<string>()) entry.Policies.Add(Object(policyId, Policy).Id);
            ApplyAces(entry, addAces, null);
            objects[entry.Id] = entry;
            changeLog.Add((entry.Id, new ChangeEvent(ChangeType.Created, DateTime.UtcNow)));
            return entry;
        }

        private void CheckName(string folderId, string name, Entry entry)
        {
            if (Children(folderId).Any(e => e != entry && e.Name == name)) throw new CmisFaultException(ServiceException.NameConstraintViolation, "The folder already holds an object named '" + name + "'.");
        }

        /// <summary>Read-only cmis: properties are ignored; cmis:name renames, all others are kept as given.</summary>
        private void Update(Entry entry, IPropertyDictionary properties)
        {
            foreach (IProperty property in properties?.Values ?? Enumerable.Empty<IProperty>())
            {
                if (property.Id == "cmis:name")
                {
                    string name = property.FirstValueAsString;
                    if (string.IsNullOrEmpty(name)) throw Invalid("cmis:name must not be empty.");
                    foreach (string folderId in entry.Parents) CheckName(folderId, name, entry);
                    entry.Name = name;
                }
                else if (!property.Id.StartsWith("cmis:", StringComparison.Ordinal) || property.Id == "cmis:sourceId" || property.Id == "cmis:targetId" || property.Id == "cmis:policyText" || property.Id == "cmis:description")
                {
                    entry.Extra[property.Id] = property;
                }
            }

            if (objects.ContainsKey(entry.Id)) Changed(entry);
        }

        private void CheckToken(Entry entry, string changeToken)
        {
            if (changeToken != null && changeToken != Token(entry)) throw new CmisFaultException(ServiceException.UpdateConflict, "The object has changed since " + changeToken + ".");
        }

        private static void SetContent(Entry document, IContentStream contentStream)
        {
            if (contentStream?.Stream == null) return;
            using (var buffer = new MemoryStream())
            {
                contentStream.Stream.CopyTo(buffer);
                document.Content = buffer.ToArray();
            }

            document.MimeType = contentStream.MimeType ?? "application/octet-stream";
            document.FileName = contentStream.FileName ?? document.Name;
        }

        /// <summary>Additions first, then removals: a permission in both lists ends up removed.</summary>
        private static void ApplyAces(Entry entry, IAcl addAces, IAcl removeAces)
        {
            foreach (IAce add in addAces?.Aces ?? Enumerable.Empty<IAce>())
            {
                IAce ace = entry.Aces.FirstOrDefault(a => a.Principal.PrincipalId == add.Principal.PrincipalId);
                var permissions = (ace?.Permissions ?? Enumerable.Empty<string>()).Union(add.Permissions).ToList();
                entry.Aces.Remove(ace);
                entry.Aces.Add(new Ace(add.Principal.PrincipalId, permissions) { IsDirect = true });
            }

            foreach (IAce remove in removeAces?.Aces ?? Enumerable.Empty<IAce>())
            {
                IAce ace = entry.Aces.FirstOrDefault(a => a.Principal.PrincipalId == remove.Principal.PrincipalId);
                if (ace == null) continue;
                var left = ace.Permissions.Except(remove.Permissions).ToList();
                entry.Aces.Remove(ace);
                if (left.Count > 0) entry.Aces.Add(new Ace(ace.Principal.PrincipalId, left) { IsDirect = true });
            }
        }

        private void Delete(Entry entry)
        {
            objects.Remove(entry.Id);
            foreach (Entry other in objects.Values) other.Policies.Remove(entry.Id);
            if (entry.IsLatest && entry.VersionSeriesId != null)
            {
                Entry previous = Series(entry.VersionSeriesId).Where(v => !v.IsPwc).OrderByDescending(Number).FirstOrDefault();
                if (previous != null)
                {
                    previous.IsLatest = true;
                    previous.Parents.AddRange(entry.Parents);
                }
            }

            changeLog.Add((entry.Id, new ChangeEvent(ChangeType.Deleted, DateTime.UtcNow)));
        }

        private void DeleteTree(Entry folder, UnfileObject unfileObjects)
        {
            foreach (Entry child in Children(folder.Id).ToList())
            {
                if (child.BaseType == Folder)
                {
                    DeleteTree(child, unfileObjects);
                }
                else if (unfileObjects == UnfileObject.Unfile || (unfileObjects == UnfileObject.DeleteSingleFiled && child.Parents.Count > 1))
                {
                    child.Parents.Remove(folder.Id);
                    Changed(child);
                }
                else
                {
                    foreach (Entry version in (child.VersionSeriesId != null ? Series(child.VersionSeriesId).ToList() : new List<Entry> { child })) Delete(version);
                }
            }

            Delete(folder);
        }

        private void Changed(Entry entry, ChangeType changeType = ChangeType.Updated)
        {
            entry.ChangeToken++;
            entry.Modified = DateTime.UtcNow;
            changeLog.Add((entry.Id, new ChangeEvent(changeType, entry.Modified)));
        }

        private static string Token(Entry entry)
        {
            return entry.ChangeToken.ToString(CultureInfo.InvariantCulture);
        }

        private string NewId(string baseType)
        {
            if (edk) return EdkId(baseType, ++lastId);
            return "id" + (++lastId).ToString(CultureInfo.InvariantCulture);
        }

        private ObjectInfo Info(Entry entry, string filter, bool? includeAllowableActions = null, IncludeRelationships? includeRelationships = null, bool? includePolicyIds = null, bool? includeAcl = null)
        {
            RelationshipDirection? direction = includeRelationships == IncludeRelationships.Source ? RelationshipDirection.Source
                : includeRelationships == IncludeRelationships.Target ? RelationshipDirection.Target
                : includeRelationships == IncludeRelationships.Both ? RelationshipDirection.Either : (RelationshipDirection?)null;
            return new ObjectInfo(
                Properties(entry, filter).Values,
                direction == null ? null : Relationships(entry, direction.Value).Select(e => (IObjectInfo)Info(e, filter)).ToList(),
                includeAllowableActions == true ? AllowableActions(entry) : null,
                includeAcl == true ? new Acl(entry.Aces) { IsExact = true } : null,
                includeAcl == true ? true : (bool?)null,
                includePolicyIds == true ? entry.Policies : null,
                null,
                null);
        }

        private IPropertyDictionary Properties(Entry entry, string filter)
        {
            // cmis:createdBy is one fixed text for every object, and cmis:lastModifiedBy is not
            // given at all. In a CMIS repository these name the users who created and last changed
            // the object.
            var all = new List<IProperty>
            {
                IdProperty("cmis:objectId", entry.Id),
                IdProperty("cmis:baseTypeId", entry.BaseType),
                IdProperty("cmis:objectTypeId", entry.TypeId),
                StringProperty("cmis:name", entry.Name),
                StringProperty("cmis:createdBy", "stand-in"),
                new PropertyDateTime(Definition("cmis:creationDate", PropertyType.DateTime), new[] { entry.Created }),
                new PropertyDateTime(Definition("cmis:lastModificationDate", PropertyType.DateTime), new[] { entry.Modified }),
                StringProperty("cmis:changeToken", Token(entry)),
            };
            if (entry.BaseType == Folder)
            {
                all.Add(IdProperty("cmis:parentId", entry.Parents.FirstOrDefault()));
                all.Add(StringProperty("cmis:path", entry.Id == rootFolderId ? "/" : string.Concat(Ancestors(entry).Reverse().Skip(1).Select(id => "/" + objects[id].Name)) + "/" + entry.Name));
            }

            if (entry.BaseType == Document)
            {
                Entry pwc = Series(entry.VersionSeriesId).FirstOrDefault(v => v.IsPwc);
                all.Add(IdProperty("cmis:versionSeriesId", entry.VersionSeriesId));
                all.Add(StringProperty("cmis:versionLabel", entry.VersionLabel));
                all.Add(new PropertyBoolean(Definition("cmis:isLatestVersion", PropertyType.Boolean), new[] { entry.IsLatest }));
                all.Add(new PropertyBoolean(Definition("cmis:isMajorVersion", PropertyType.Boolean), new[] { entry.IsMajor }));
                all.Add(new PropertyBoolean(Definition("cmis:isPrivateWorkingCopy", PropertyType.Boolean), new[] { entry.IsPwc }));
                all.Add(new PropertyBoolean(Definition("cmis:isVersionSeriesCheckedOut", PropertyType.Boolean), new[] { pwc != null }));
                all.Add(IdProperty("cmis:versionSeriesCheckedOutId", pwc?.Id));
                all.Add(StringProperty("cmis:checkinComment", entry.CheckinComment));
                if (entry.Content != null)
                {
                    all.Add(new PropertyInteger(Definition("cmis:contentStreamLength", PropertyType.Integer), new[] { entry.Content.Length }));
                    all.Add(StringProperty("cmis:contentStreamMimeType", entry.MimeType));
                    all.Add(StringProperty("cmis:contentStreamFileName", entry.FileName));
                }
            }

            all.AddRange(entry.Extra.Values);
            var wanted = filter == null || filter.Trim() == "*" ? null : new HashSet<string>(filter.Split(',').Select(f => f.Trim()));
            var properties = new PropertyDictionary();
            foreach (IProperty property in all.Where(p => wanted == null || wanted.Contains(p.Id) || wanted.Contains(p.QueryName)))
            {
                properties.Add(property);
            }

            return properties;
        }

        private AllowableActions AllowableActions(Entry entry)
        {
            // The actions depend only on base type, whether the object is the root, content and
            // checkout state, never on the caller. CMIS allowable actions are the ones the current
            // user may perform.
            var actions = new AllowableActions { "canGetProperties", "canUpdateProperties", "canGetACL", "canApplyACL", "canGetAppliedPolicies", "canApplyPolicy", "canRemovePolicy", "canGetObjectRelationships" };
            if (entry.Id != rootFolderId) actions.Add("canDeleteObject");
            switch (entry.BaseType)
            {
                case Folder:
                    actions.UnionWith(new[] { "canGetChildren", "canGetDescendants", "canGetFolderTree", "canCreateDocument", "canCreateFolder", "canCreatePolicy", "canCreateItem" });
                    if (entry.Id != rootFolderId) actions.UnionWith(new[] { "canGetFolderParent", "canMoveObject", "canDeleteTree" });
                    break;
                case Document:
                    actions.UnionWith(new[] { "canGetObjectParents", "canMoveObject", "canAddObjectToFolder", "canRemoveObjectFromFolder", "canSetContentStream", "canGetAllVersions", "canGetRenditions" });
                    if (entry.Content != null) actions.UnionWith(new[] { "canGetContentStream", "canDeleteContentStream" });
                    actions.UnionWith(entry.IsPwc ? new[] { "canCheckIn", "canCancelCheckOut" } : new[] { "canCheckOut" });
                    break;
                case Policy:
                case Item:
                    actions.UnionWith(new[] { "canGetObjectParents", "canMoveObject", "canAddObjectToFolder", "canRemoveObjectFromFolder" });
                    break;
            }

            return actions;
        }

        private static IPropertyDefinition Definition(string id, PropertyType type)
        {
            return new PropertyDefinitionBase { Id = id, LocalName = id, QueryName = id, DisplayName = id, PropertyType = type, Cardinality = Cardinality.Single };
        }

        private static IProperty IdProperty(string id, string value)
        {
            return new PropertyId(Definition(id, PropertyType.Id), value == null ? new string[0] : new[] { value });
        }

        private static IProperty StringProperty(string id, string value)
        {
            return new PropertyString(Definition(id, PropertyType.String), value == null ? new string[0] : new[] { value });
        }

        private static CmisFaultException NotFound(string id)
        {
            return new CmisFaultException(ServiceException.ObjectNotFound, "Object not found: " + id + ".");
        }

        private static CmisFaultException Invalid(string message)
        {
            return new CmisFaultException(ServiceException.InvalidArgument, message);
        }

        private static CmisFaultException Constraint(string message)
        {
            return new CmisFaultException(ServiceException.Constraint, message);
        }
    }
}
