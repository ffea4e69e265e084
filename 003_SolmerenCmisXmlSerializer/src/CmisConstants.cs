/*
 * Gathers the fixed text that CMIS XML reading and writing code compares against or emits:
 * namespace URIs and prefixes for the CMIS messaging, core and web service schemas and for the
 * SOAP 1.1 and 1.2 envelopes, then, in three nested classes, attribute names, element local names
 * and literal values found inside elements. Every field is a string that does not change after
 * type initialization, and XML compares names exactly and case-sensitively, so one changed letter
 * in any value names a different element or attribute. The top-level fields and Elements are
 * static readonly and so are read at run time, while Values uses const, which the compiler copies
 * into each place that uses it. Static field initializers run in textual order, which is why
 * ServiceNamespace, built by appending a slash to ServiceContractNamespace, is declared below it;
 * moved above, it would read null and hold just "/". The class is marked so that code coverage
 * tools skip it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Solmeren.Cmis.XmlSerializer
{
    /// <summary>
    /// CMIS constants interface. 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class CmisConstants
    {
        /// <summary>
        /// The cmis service namespace.
        /// </summary>
        public static readonly string CmisServiceNamespace = "http://docs.oasis-open.org/ns/cmis/ws/200908/";

        /// <summary>
        /// The cmis message namespace.
        /// </summary>
        public static readonly string CmisMessageNamespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/";

        /// <summary>
        /// The cmis core namespace
        /// </summary>
        public static readonly string CmisCoreNamespace = "http://docs.oasis-open.org/ns/cmis/core/200908/";

        /// <summary>
        /// The message prefix
        /// </summary>
        public static readonly string PrefixMess = "cmism";

        /// <summary>
        /// The core prefix
        /// </summary>
        public static readonly string PrefixCore = "cmis";

        /// <summary>
        /// The extension prefix
        /// </summary>
        public static readonly string PrefixExtension = "cmisEx";

        /// <summary>
        /// The service contract namespace
        /// </summary>
        public static readonly string ServiceContractNamespace = "http://docservice.example/service/v1-0";

        /// <summary>
        /// The service namespace
        /// </summary>
        public static readonly string ServiceNamespace = ServiceContractNamespace + "/";

        /// <summary>
        /// The SOAP 1.1 envelope namespace
        /// </summary>
        public static readonly string SoapMessageNamespace11 = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// The SOAP 1.2 envelope namespace
        /// </summary>
        public static readonly string SoapMessageNamespace12 = "http://www.w3.org/2003/05/soap-envelope";

        /// <summary>
        /// Holds attribute names and is internal, so only this assembly and its friend assemblies
        /// see it. DisplayName, LocalName and QueryName hold the same text as the Elements fields
        /// of the same names; the fields are separate, so editing one leaves the other as it was,
        /// and comparisons against either give the same result only while both keep equal text.
        /// </summary>
        internal static class Attributes
        {
            public static readonly string DisplayName = "displayName";
            public static readonly string LocalName = "localName";
            /// <summary>
            /// Unlike the other three names here, this one has no Elements field with the same
            /// text; it is not the same as Elements.PropertyId, whose "propertyId" names the
            /// element for an id-valued property, while propertyDefinitionId is the attribute that
            /// says which property such an element carries.
            /// </summary>
            public static readonly string PropertyDefinitionId = "propertyDefinitionId";
            /// <summary>
            /// Same text as Elements.QueryName, so the word "queryName" can be taken from either
            /// class and compares equal.
            /// </summary>
            public static readonly string QueryName = "queryName";
        }

        /// <summary>
        /// Element local names only, with no prefix and no namespace, so which namespace an element
        /// sits in, CMIS messaging, CMIS core or SOAP envelope, has to come from the fields above.
        /// Operations mostly come as a request name and a name with Response appended, for example
        /// AddObjectToFolder ("addObjectToFolder") and AddObjectToFolderResponse
        /// ("addObjectToFolderResponse"). The order is close to alphabetical but breaks it in
        /// several places, so search for a field with the same text before adding one.
        /// </summary>
        public static class Elements
        {
            public static readonly string Acl = "acl";
            /// <summary>
            /// Differs from Acl only in case, "ACL" against "acl"; because XML names are
            /// case-sensitive the two match different elements and cannot stand in for each other.
            /// </summary>
            public static readonly string AclBig = "ACL";
            public static readonly string AclCapability = "aclCapability";
            /// <summary>
            /// Keeps ACL in capitals inside the name, like CapabilityACL, ExactACL,
            /// ControllableACL, AddACEs and RemoveACEs; a camel-cased "aclPropagation" would be a
            /// different name.
            /// </summary>
            public static readonly string ACLPropagation = "ACLPropagation";
            public static readonly string AddACEs = "addACEs";
            public static readonly string AddObjectToFolder = "addObjectToFolder";
            public static readonly string AddObjectToFolderResponse = "addObjectToFolderResponse";
            public static readonly string AddSecondaryTypeIds = "addSecondaryTypeIds";
            public static readonly string AllowableActions = "allowableActions";
            public static readonly string AllVersions = "allVersions";
            public static readonly string AppendContentStream = "appendContentStream";
            public static readonly string AppendContentStreamResponse = "appendContentStreamResponse";
            public static readonly string ApplyACL = "applyACL";
            public static readonly string ApplyACLResponse = "applyACLResponse";
            public static readonly string ApplyPolicy = "applyPolicy";
            public static readonly string ApplyPolicyResponse = "applyPolicyResponse";
            /// <summary>
            /// In CMIS the baseId element carries one of the base type ids listed in Values, such
            /// as "cmis:document" or "cmis:folder".
            /// </summary>
            public static readonly string BaseId = "baseId";
            public static readonly string BulkUpdateData = "bulkUpdateData";
            public static readonly string BulkUpdateProperties = "bulkUpdateProperties";
            public static readonly string BulkUpdatePropertiesResponse = "bulkUpdatePropertiesResponse";
            /// <summary>
            /// "canCreate" is a bare element name and is not one of the allowable action keys in
            /// Values, such as "canCreateDocument.Folder", which carry a dot and a role suffix.
            /// </summary>
            public static readonly string CanCreate = "canCreate";
            public static readonly string Capabilities = "capabilities";
            /// <summary>
            /// Capability names keep their acronyms in capitals after the lowercase "capability"
            /// prefix, as in "capabilityACL", "capabilityPWCSearchable" and
            /// "capabilityPWCUpdatable", so they cannot be built by capitalising a shorter name
            /// such as Acl.
            /// </summary>
            public static readonly string CapabilityACL = "capabilityACL";
            public static readonly string CapabilityAllVersionsSearchable = "capabilityAllVersionsSearchable";
            public static readonly string CapabilityChanges = "capabilityChanges";
            public static readonly string CapabilityContentStreamUpdatability = "capabilityContentStreamUpdatability";
            public static readonly string CapabilityCreatablePropertyTypes = "capabilityCreatablePropertyTypes";
            public static readonly string CapabilityGetDescendants = "capabilityGetDescendants";
            public static readonly string CapabilityGetFolderTree = "capabilityGetFolderTree";
            public static readonly string CapabilityJoin = "capabilityJoin";
            public static readonly string CapabilityMultifiling = "capabilityMultifiling";
            public static readonly string CapabilityNewTypeSettableAttributes = "capabilityNewTypeSettableAttributes";
            public static readonly string CapabilityOrderBy = "capabilityOrderBy";
            public static readonly string CapabilityPWCSearchable = "capabilityPWCSearchable";
            public static readonly string CapabilityPWCUpdatable = "capabilityPWCUpdatable";
            public static readonly string CapabilityQuery = "capabilityQuery";
            public static readonly string CapabilityRenditions = "capabilityRenditions";
            public static readonly string CapabilityUnfiling = "capabilityUnfiling";
            public static readonly string CapabilityVersionSpecificFiling = "capabilityVersionSpecificFiling";
            public static readonly string Cardinality = "cardinality";
            /// <summary>
            /// ChangeLogToken, LatestChangeLogToken and ChangeToken are three distinct names:
            /// "changeLogToken" and "latestChangeLogToken" differ by their prefix, and
            /// "changeToken" lacks "Log".
            /// </summary>
            public static readonly string ChangeLogToken = "changeLogToken";
            public static readonly string ChangesIncomplete = "changesIncomplete";
            public static readonly string ChangesOnType = "changesOnType";
            public static readonly string ChangeToken = "changeToken";
            /// <summary>
            /// Sits before CheckIn out of alphabetical order; "cancelCheckOut" has a capital O, as
            /// CheckOut does.
            /// </summary>
            public static readonly string CancelCheckOut = "cancelCheckOut";
            public static readonly string CancelCheckOutResponse = "cancelCheckOutResponse";
            public static readonly string CheckIn = "checkIn";
            /// <summary>
            /// Spelled "checkinComment" with a lowercase i, while CheckIn and CheckInResponse use
            /// "checkIn" with a capital I, so appending "Comment" to the operation name would not
            /// give this text.
            /// </summary>
            public static readonly string CheckinComment = "checkinComment";
            public static readonly string CheckInResponse = "checkInResponse";
            public static readonly string CheckOut = "checkOut";
            public static readonly string CheckOutResponse = "checkOutResponse";
            public static readonly string Children = "children";
            public static readonly string Choice = "choice";
            /// <summary>
            /// The CMIS fault element, separate from the SOAP Fault held by Fault below; the
            /// lowercase "code" and "message" in Code and Message are different names from the SOAP
            /// 1.1 faultcode and faultstring.
            /// </summary>
            public static readonly string CmisFault = "cmisFault";
            public static readonly string CmisVersionSupported = "cmisVersionSupported";
            public static readonly string Code = "code";
            public static readonly string ContentStream = "contentStream";
            public static readonly string ContentCopied = "contentCopied";
            public static readonly string ContentStreamAllowed = "contentStreamAllowed";
            public static readonly string ContinueOnFailure = "continueOnFailure";
            public static readonly string ControllableACL = "controllableACL";
            public static readonly string CommonName = "commonName";
            public static readonly string TypeMutability = "typeMutability";
            /// <summary>
            /// Create, Update and Delete are bare lowercase words, which CMIS uses as children of
            /// typeMutability (TypeMutability above); the operations themselves are named by
            /// CreateType, UpdateType, DeleteType and the like.
            /// </summary>
            public static readonly string Create = "create";
            public static readonly string Update = "update";
            public static readonly string Delete = "delete";
            /// <summary>
            /// CMIS relationship type definitions list the permitted source and target object types
            /// under these two names.
            /// </summary>
            public static readonly string AllowedSourceTypes = "allowedSourceTypes";
            public static readonly string AllowedTargetTypes = "allowedTargetTypes";
            public static readonly string ControllablePolicy = "controllablePolicy";
            public static readonly string Creatable = "creatable";
            public static readonly string CreateDocument = "createDocument";
            /// <summary>
            /// MoveObjectResponse, GetFolderParent and GetObjectParents are out of alphabetical
            /// order here; their partners MoveObject, GetFolderParentResponse and
            /// GetObjectParentsResponse appear further down.
            /// </summary>
            public static readonly string MoveObjectResponse = "moveObjectResponse";
            public static readonly string GetFolderParent = "getFolderParent";
            public static readonly string GetObjectParents = "getObjectParents";
            /// <summary>
            /// ChangeEventInfo, ChangeType and ChangeTime go with the change log entries that
            /// getContentChanges (GetContentChanges below) returns.
            /// </summary>
            public static readonly string ChangeEventInfo = "changeEventInfo";
            public static readonly string ChangeType = "changeType";
            public static readonly string ChangeTime = "changeTime";
            /// <summary>
            /// These three texts are CMIS schema type names ending in "Type" rather than element
            /// names, though they sit in this class; they hold no prefix, so "cmis:" or any other
            /// prefix is not part of the value.
            /// </summary>
            public static readonly string CmisTypeDocumentDefinitionType = "cmisTypeDocumentDefinitionType";
            public static readonly string CmisTypeFolderDefinitionType = "cmisTypeFolderDefinitionType";
            public static readonly string CmisTypeRelationshipDefinitionType = "cmisTypeRelationshipDefinitionType";
            public static readonly string CreateDocumentFromSource = "createDocumentFromSource";
            public static readonly string CreateDocumentFromSourceResponse = "createDocumentFromSourceResponse";
            public static readonly string CreateDocumentResponse = "createDocumentResponse";
            public static readonly string CreateFolder = "createFolder";
            public static readonly string CreateFolderResponse = "createFolderResponse";
            public static readonly string CreateItem = "createItem";
            public static readonly string CreatePolicy = "createPolicy";
            public static readonly string CreatePolicyResponse = "createPolicyResponse";
            public static readonly string CreateItemResponse = "createItemResponse";
            public static readonly string CreateMissingFolders = "createMissingFolders";
            public static readonly string CreateRelationship = "createRelationship";
            public static readonly string CreateRelationshipResponse = "createRelationshipResponse";
            public static readonly string CreateType = "createType";
            public static readonly string CreateTypeResponse = "createTypeResponse";
            public static readonly string DefaultValue = "defaultValue";
            public static readonly string DeleteContentStream = "deleteContentStream";
            public static readonly string DeleteContentStreamResponse = "deleteContentStreamResponse";
            public static readonly string DeleteObject = "deleteObject";
            public static readonly string DeleteObjectResponse = "deleteObjectResponse";
            public static readonly string DeleteType = "deleteType";
            public static readonly string DeleteTypeResponse = "deleteTypeResponse";
            public static readonly string DeleteTree = "deleteTree";
            public static readonly string DeleteTreeResponse = "deleteTreeResponse";
            public static readonly string Depth = "depth";
            public static readonly string Description = "description";
            public static readonly string Detail = "detail";
            public static readonly string Direct = "direct";
            /// <summary>
            /// Same text as Attributes.DisplayName; LocalName and QueryName further down are
            /// likewise shared with Attributes.
            /// </summary>
            public static readonly string DisplayName = "displayName";
            public static readonly string Exact = "exact";
            public static readonly string ExactACL = "exactACL";
            public static readonly string ExtendedFeatures = "extendedFeatures";
            public static readonly string Extension = "extension";
            /// <summary>
            /// Names the list in a deleteTree (DeleteTree) reply that holds the objects the
            /// repository could not remove.
            /// </summary>
            public static readonly string FailedToDelete = "failedToDelete";
            /// <summary>
            /// Fault keeps its capital F while faultcode and faultstring are all lowercase; this is
            /// the SOAP 1.1 layout, where Fault sits in the envelope namespace
            /// (SoapMessageNamespace11) and faultcode and faultstring are unqualified children,
            /// unlike SOAP 1.2, whose fault children carry other names.
            /// </summary>
            public static readonly string Fault = "Fault";
            public static readonly string Faultcode = "faultcode";
            public static readonly string Faultstring = "faultstring";
            public static readonly string Fileable = "fileable";
            /// <summary>
            /// The text is all lowercase, "filename", although the member name capitalises Name;
            /// CMIS content stream elements use this spelling, and "fileName" would not match.
            /// </summary>
            public static readonly string FileName = "filename";
            public static readonly string Filter = "filter";
            public static readonly string FolderId = "folderId";
            /// <summary>
            /// VersioningState and Versionable sit out of order among the F names; in CMIS
            /// versioningState is a createDocument parameter, while versionable is a flag in a
            /// document type definition.
            /// </summary>
            public static readonly string VersioningState = "versioningState";
            public static readonly string Versionable = "versionable";
            public static readonly string FulltextIndexed = "fulltextIndexed";
            public static readonly string GetACL = "getACL";
            public static readonly string GetACLResponse = "getACLResponse";
            public static readonly string GetAllowableActions = "getAllowableActions";
            public static readonly string GetAllowableActionsResponse = "getAllowableActionsResponse";
            /// <summary>
            /// Its reply name, GetAllVersionsResponse, is listed several lines below after
            /// GetCheckedOutDocsResponse rather than next to it.
            /// </summary>
            public static readonly string GetAllVersions = "getAllVersions";
            public static readonly string GetAppliedPolicies = "getAppliedPolicies";
            public static readonly string GetAppliedPoliciesResponse = "getAppliedPoliciesResponse";
            public static readonly string GetCheckedOutDocs = "getCheckedOutDocs";
            public static readonly string GetCheckedOutDocsResponse = "getCheckedOutDocsResponse";
            public static readonly string GetAllVersionsResponse = "getAllVersionsResponse";
            public static readonly string GetChildren = "getChildren";
            public static readonly string GetChildrenResponse = "getChildrenResponse";
            public static readonly string GetContentChanges = "getContentChanges";
            public static readonly string GetContentChangesResponse = "getContentChangesResponse";
            public static readonly string GetContentStream = "getContentStream";
            public static readonly string GetContentStreamResponse = "getContentStreamResponse";
            public static readonly string GetDescendants = "getDescendants";
            public static readonly string GetDescendantsResponse = "getDescendantsResponse";
            public static readonly string GetFolderParentResponse = "getFolderParentResponse";
            public static readonly string GetFolderTree = "getFolderTree";
            public static readonly string GetFolderTreeResponse = "getFolderTreeResponse";
            public static readonly string GetObject = "getObject";
            public static readonly string GetObjectByPath = "getObjectByPath";
            public static readonly string GetObjectByPathResponse = "getObjectByPathResponse";
            public static readonly string GetObjectOfLatestVersion = "getObjectOfLatestVersion";
            public static readonly string GetObjectOfLatestVersionResponse = "getObjectOfLatestVersionResponse";
            public static readonly string GetObjectParentsResponse = "getObjectParentsResponse";
            public static readonly string GetObjectRelationships = "getObjectRelationships";
            public static readonly string GetObjectRelationshipsResponse = "getObjectRelationshipsResponse";
            public static readonly string GetObjectResponse = "getObjectResponse";
            public static readonly string GetProperties = "getProperties";
            public static readonly string GetPropertiesOfLatestVersion = "getPropertiesOfLatestVersion";
            public static readonly string GetPropertiesOfLatestVersionResponse = "getPropertiesOfLatestVersionResponse";
            public static readonly string GetPropertiesResponse = "getPropertiesResponse";
            public static readonly string GetRenditions = "getRenditions";
            public static readonly string GetRenditionsResponse = "getRenditionsResponse";
            public static readonly string GetRepositories = "getRepositories";
            public static readonly string GetRepositoriesResponse = "getRepositoriesResponse";
            public static readonly string GetRepositoryInfo = "getRepositoryInfo";
            public static readonly string GetRepositoryInfoResponse = "getRepositoryInfoResponse";
            /// <summary>
            /// Begins with a capital G, so it differs from GetRepositoryInfoResponse
            /// ("getRepositoryInfoResponse") only in its first letter, and the two match different
            /// elements; despite the plural in the member name the text has no s.
            /// </summary>
            public static readonly string GetRepositoryInfosResponse = "GetRepositoryInfoResponse";
            public static readonly string GetTypeChildren = "getTypeChildren";
            public static readonly string GetTypeChildrenResponse = "getTypeChildrenResponse";
            public static readonly string GetTypeDefinition = "getTypeDefinition";
            public static readonly string GetTypeDefinitionResponse = "getTypeDefinitionResponse";
            public static readonly string GetTypeDescendants = "getTypeDescendants";
            public static readonly string GetTypeDescendantsResponse = "getTypeDescendantsResponse";
            /// <summary>
            /// HasMoreItems and NumItems describe a paged list in a reply, while MaxItems and
            /// SkipCount further down are the request side that sets page size and how many entries
            /// to pass over; for example maxItems 10 with skipCount 20 asks for entries 21 to 30.
            /// </summary>
            public static readonly string HasMoreItems = "hasMoreItems";
            public static readonly string Height = "height";
            /// <summary>
            /// Same text as Values.Id ("id"); this one is read at run time, while Values.Id is a
            /// const copied into each use.
            /// </summary>
            public static readonly string Id = "id";
            /// <summary>
            /// CMIS appendContentStream uses this flag to mark the final chunk of appended content.
            /// </summary>
            public static readonly string IsLastChunk = "isLastChunk";
            public static readonly string IncludeACL = "includeACL";
            public static readonly string IncludeAllowableActions = "includeAllowableActions";
            public static readonly string IncludedInSupertypeQuery = "includedInSupertypeQuery";
            public static readonly string IncludePathSegment = "includePathSegment";
            public static readonly string IncludePolicyIds = "includePolicyIds";
            public static readonly string IncludeProperties = "includeProperties";
            public static readonly string IncludePropertyDefinitions = "includePropertyDefinitions";
            public static readonly string IncludeRelationships = "includeRelationships";
            public static readonly string IncludeRelativePathSegment = "includeRelativePathSegment";
            public static readonly string IncludeSubRelationshipTypes = "includeSubRelationshipTypes";
            public static readonly string Inherited = "inherited";
            public static readonly string Key = "key";
            public static readonly string Kind = "kind";
            public static readonly string LatestChangeLogToken = "latestChangeLogToken";
            public static readonly string Length = "length";
            public static readonly string LocalName = "localName";
            public static readonly string LocalNamespace = "localNamespace";
            /// <summary>
            /// In CMIS this is the checkIn flag that asks for a major version rather than a minor
            /// one.
            /// </summary>
            public static readonly string Major = "major";
            public static readonly string Mapping = "mapping";
            public static readonly string MaxItems = "maxItems";
            /// <summary>
            /// MaxLength, MaxValue, MinValue, Precision and Resolution are constraint elements
            /// inside property definitions: maxLength for strings, minValue and maxValue for
            /// integers and decimals, precision for decimals and resolution for datetimes.
            /// </summary>
            public static readonly string MaxLength = "maxLength";
            public static readonly string MaxValue = "maxValue";
            public static readonly string Md5 = "md5";
            public static readonly string Message = "message";
            /// <summary>
            /// Mimetype ("mimetype", all lowercase) and MimeType ("mimeType") both exist because
            /// CMIS spells the element "mimetype" inside a rendition and "mimeType" inside a
            /// content stream; choose by the enclosing element, since only the exact case matches.
            /// </summary>
            public static readonly string Mimetype = "mimetype";
            public static readonly string MimeType = "mimeType";
            public static readonly string MinValue = "minValue";
            public static readonly string MoveObject = "moveObject";
            public static readonly string NewId = "newId";
            public static readonly string NumItems = "numItems";
            public static readonly string Object = "object";
            public static readonly string ObjectId = "objectId";
            public static readonly string ObjectIdAndChangeToken = "objectIdAndChangeToken";
            public static readonly string ObjectIds = "objectIds";
            public static readonly string ObjectInFolder = "objectInFolder";
            public static readonly string Objects = "objects";
            public static readonly string Offset = "offset";
            public static readonly string OnlyBasicPermissions = "onlyBasicPermissions";
            /// <summary>
            /// OpenChoice, Choice and DefaultValue belong to property definitions: choice lists
            /// allowed values and openChoice says whether values outside that list are accepted as
            /// well.
            /// </summary>
            public static readonly string OpenChoice = "openChoice";
            public static readonly string Orderable = "orderable";
            public static readonly string OrderBy = "orderBy";
            /// <summary>
            /// CMIS setContentStream uses this parameter to say whether existing content may be
            /// replaced.
            /// </summary>
            public static readonly string OverwriteFlag = "overwriteFlag";
            public static readonly string ParentId = "parentId";
            public static readonly string Parents = "parents";
            public static readonly string Path = "path";
            public static readonly string PathSegment = "pathSegment";
            public static readonly string Permission = "permission";
            public static readonly string Permissions = "permissions";
            public static readonly string Policies = "policies";
            public static readonly string PolicyIds = "policyIds";
            public static readonly string PolicyId = "policyId";
            public static readonly string Precision = "precision";
            public static readonly string Principal = "principal";
            /// <summary>
            /// PrincipalAnyone and PrincipalAnonymous are repository info element names whose
            /// content gives the principal ids that stand for everyone and for the anonymous user;
            /// the texts here are the element names, not those ids.
            /// </summary>
            public static readonly string PrincipalAnyone = "principalAnyone";
            public static readonly string PrincipalAnonymous = "principalAnonymous";
            public static readonly string PrincipalId = "principalId";
            public static readonly string ProductName = "productName";
            public static readonly string ProductVersion = "productVersion";
            public static readonly string Propagation = "propagation";
            public static readonly string Properties = "properties";
            /// <summary>
            /// Each of the eight CMIS property types, Boolean, DateTime, Decimal, Html, Id,
            /// Integer, String and Uri, has a value element "propertyX" and a definition element
            /// "propertyXDefinition". The same eight types appear in Values as lowercase words,
            /// where the datetime type is "datetime" while the elements here use "propertyDateTime"
            /// with a capital T.
            /// </summary>
            public static readonly string PropertyBoolean = "propertyBoolean";
            public static readonly string PropertyBooleanDefinition = "propertyBooleanDefinition";
            public static readonly string PropertyDateTime = "propertyDateTime";
            public static readonly string PropertyDateTimeDefinition = "propertyDateTimeDefinition";
            public static readonly string PropertyDecimal = "propertyDecimal";
            public static readonly string PropertyDecimalDefinition = "propertyDecimalDefinition";
            public static readonly string PropertyHtml = "propertyHtml";
            public static readonly string PropertyHtmlDefinition = "propertyHtmlDefinition";
            /// <summary>
            /// "propertyId" names the element for an id-valued property, not the id of a property;
            /// that id travels in the attribute held by Attributes.PropertyDefinitionId.
            /// </summary>
            public static readonly string PropertyId = "propertyId";
            public static readonly string PropertyIdDefinition = "propertyIdDefinition";
            public static readonly string PropertyInteger = "propertyInteger";
            public static readonly string PropertyIntegerDefinition = "propertyIntegerDefinition";
            public static readonly string PropertyString = "propertyString";
            public static readonly string PropertyStringDefinition = "propertyStringDefinition";
            public static readonly string PropertyType = "propertyType";
            public static readonly string PropertyUri = "propertyUri";
            public static readonly string PropertyUriDefinition = "propertyUriDefinition";
            /// <summary>
            /// Query names the operation; its query text travels in the element named by Statement
            /// and its reply in the one named by QueryResponse.
            /// </summary>
            public static readonly string Query = "query";
            public static readonly string Queryable = "queryable";
            public static readonly string QueryName = "queryName";
            public static readonly string QueryResponse = "queryResponse";
            public static readonly string Relationship = "relationship";
            public static readonly string RelationshipDirection = "relationshipDirection";
            public static readonly string RelativePathSegment = "relativePathSegment";
            public static readonly string RemoveACEs = "removeACEs";
            public static readonly string RemoveInherited = "removeInherited";
            public static readonly string RemoveObjectFromFolder = "removeObjectFromFolder";
            public static readonly string RemoveObjectFromFolderResponse = "removeObjectFromFolderResponse";
            public static readonly string RemovePolicy = "removePolicy";
            public static readonly string RemovePolicyResponse = "removePolicyResponse";
            public static readonly string RemoveSecondaryTypeIds = "removeSecondaryTypeIds";
            public static readonly string RenditionDocumentId = "renditionDocumentId";
            public static readonly string RenditionFilter = "renditionFilter";
            /// <summary>
            /// A CMIS rendition holds streamId, mimetype, length, kind, title, height, width and
            /// renditionDocumentId, found in this class as StreamId, Mimetype, Length, Kind, Title,
            /// Height, Width and RenditionDocumentId.
            /// </summary>
            public static readonly string Rendition = "rendition";
            public static readonly string Renditions = "renditions";
            public static readonly string Repositories = "repositories";
            public static readonly string RepositoryDescription = "repositoryDescription";
            public static readonly string RepositoryId = "repositoryId";
            public static readonly string RepositoryInfo = "repositoryInfo";
            public static readonly string RepositoryName = "repositoryName";
            public static readonly string Required = "required";
            public static readonly string Resolution = "resolution";
            public static readonly string RetentionDate = "retentionDate";
            public static readonly string RootFolderId = "rootFolderId";
            public static readonly string SearchAllVersions = "searchAllVersions";
            public static readonly string SetContentStream = "setContentStream";
            public static readonly string SetContentStreamResponse = "setContentStreamResponse";
            public static readonly string SkipCount = "skipCount";
            public static readonly string SourceFolderId = "sourceFolderId";
            public static readonly string SourceId = "sourceId";
            public static readonly string Statement = "statement";
            public static readonly string Stream = "stream";
            public static readonly string StreamId = "streamId";
            public static readonly string SupportedPermissions = "supportedPermissions";
            public static readonly string TargetFolderId = "targetFolderId";
            /// <summary>
            /// Ends in a capitalised "URI"; "thinClientUri" would be a different name.
            /// </summary>
            public static readonly string ThinClientURI = "thinClientURI";
            public static readonly string Title = "title";
            /// <summary>
            /// Lowercase "type"; TypeId ("typeId") and Types ("types") are separate names that only
            /// share the start.
            /// </summary>
            public static readonly string Type = "type";
            public static readonly string TypeId = "typeId";
            public static readonly string Types = "types";
            /// <summary>
            /// CMIS deleteTree uses this parameter to decide what happens to objects in the tree
            /// that are also filed elsewhere.
            /// </summary>
            public static readonly string UnfileObjects = "unfileObjects";
            public static readonly string Updatability = "updatability";
            public static readonly string UpdateProperties = "updateProperties";
            public static readonly string UpdatePropertiesResponse = "updatePropertiesResponse";
            public static readonly string UpdateType = "updateType";
            public static readonly string UpdateTypeResponse = "updateTypeResponse";
            public static readonly string Url = "url";
            public static readonly string Value = "value";
            public static readonly string VendorName = "vendorName";
            public static readonly string VersionLabel = "versionLabel";
            public static readonly string Width = "width";
        }
        /// <summary>
        /// Holds literal values carried inside elements rather than element or attribute names: the
        /// CMIS base type ids from "cmis:document" to "cmis:secondary", allowable action keys of
        /// the form action.role such as "canMove.Source", the lowercase property type names and the
        /// datetime resolution words. Declared const, these are compiled into each use as literals
        /// and may serve as switch case labels, which the static readonly fields above cannot; a
        /// changed value reaches a calling assembly only after that assembly is rebuilt. Member
        /// names do not always mirror the text letter for letter, so compare by value.
        /// </summary>
        internal static class Values
        {
            /// <summary>
            /// The document constant
            /// </summary>
            internal const string Document = "cmis:document";

            /// <summary>
            /// The folder constant
            /// </summary>
            internal const string Folder = "cmis:folder";

            /// <summary>
            /// The relationship constant
            /// </summary>
            internal const string Relationship = "cmis:relationship";

            /// <summary>
            /// The policy constant
            /// </summary>
            internal const string Policy = "cmis:policy";

            /// <summary>
            /// The item constant
            /// </summary>
            internal const string Item = "cmis:item";

            /// <summary>
            /// The secondary constant
            /// </summary>
            internal const string Secondary = "cmis:secondary";

            /// <summary>
            /// The canGetDescendents.Folder constant
            /// </summary>
            internal const string CanGetDescendantsFolder = "canGetDescendents.Folder";

            /// <summary>
            /// The canGetChildren.Folder constant
            /// </summary>
            internal const string CanGetChildrenFolder = "canGetChildren.Folder";

            /// <summary>
            /// The canGetParents.Folder constant
            /// </summary>
            internal const string CanGetParentsFolder = "canGetParents.Folder";

            /// <summary>
            /// The canGetFolderParent.Object
            /// </summary>
            internal const string CanGetFolderParentObject = "canGetFolderParent.Object";

            /// <summary>
            /// The canCreateDocument.Folder constant
            /// </summary>
            internal const string CanCreateDocumentFolder = "canCreateDocument.Folder";

            /// <summary>
            /// The canCreateFolder.Folder constant
            /// </summary>
            internal const string CanCreateFolderFolder = "canCreateFolder.Folder";

            /// <summary>
            /// The canCreateRelationship.Source constant
            /// </summary>
            internal const string CanCreateRelationshipSource = "canCreateRelationship.Source";

            /// <summary>
            /// The canCreateRelationship.Target constant
            /// </summary>
            internal const string CanCreateRelationshipTarget = "canCreateRelationship.Target";

            /// <summary>
            /// The canGetProperties.Object constant
            /// </summary>
            internal const string CanGetPropertiesObject = "canGetProperties.Object";

            /// <summary>
            /// The canViewContent.Object constant
            /// </summary>
            internal const string CanViewContentObject = "canViewContent.Object";

            /// <summary>
            /// The canUpdateProperties.Object constant
            /// </summary>
            internal const string CanUpdatePropertiesObject = "canUpdateProperties.Object";

            /// <summary>
            /// The canMove.Object constant
            /// </summary>
            internal const string CanMoveObject = "canMove.Object";

            /// <summary>
            /// The canMove.Target constant
            /// </summary>
            internal const string CanMoveTarget = "canMove.Target";

            /// <summary>
            /// The canMove.Source constant
            /// </summary>
            internal const string CanMoveSource = "canMove.Source";

            /// <summary>
            /// The canDelete.Object constant
            /// </summary>
            internal const string CanDeleteObject = "canDelete.Object";

            /// <summary>
            /// The canDeleteTree.Folder constant
            /// </summary>
            internal const string CanDeleteTreeFolder = "canDeleteTree.Folder";

            /// <summary>
            /// The canSetContent.Document constant
            /// </summary>
            internal const string CanSetContentDocument = "canSetContent.Document";

            /// <summary>
            /// The canDeleteContent.Document constant
            /// </summary>
            internal const string CanDeleteContentDocument = "canDeleteContent.Document";

            /// <summary>
            /// The canAddToFolder.Object constant
            /// </summary>
            internal const string CanAddToFolderObject = "canAddToFolder.Object";

            /// <summary>
            /// The canAddToFolder.Folder constant
            /// </summary>
            internal const string CanAddToFolderFolder = "canAddToFolder.Folder";

            /// <summary>
            /// The canRemoveFromFolder.Object constant
            /// </summary>
            internal const string CanRemoveFromFolderObject = "canRemoveFromFolder.Object";

            /// <summary>
            /// The canRemoveFromFolder.Folder constant
            /// </summary>
            internal const string CanRemoveFromFolderFolder = "canRemoveFromFolder.Folder";

            /// <summary>
            /// The canCheckout.Document constant
            /// </summary>
            internal const string CanCheckoutDocument = "canCheckout.Document";

            /// <summary>
            /// The canCancelCheckout.Document constant
            /// </summary>
            internal const string CanCancelCheckoutDocument = "canCancelCheckout.Document";

            /// <summary>
            /// The canCheckin.Document constant
            /// </summary>
            internal const string CanCheckinDocument = "canCheckin.Document";

            /// <summary>
            /// The canGetAllVersions.VersionSeries constant
            /// </summary>
            internal const string CanGetAllVersionsVersionSeries = "canGetAllVersions.VersionSeries";

            /// <summary>
            /// The canGetObjectRelationships.Object constant
            /// </summary>
            internal const string CanGetObjectRelationshipsObject = "canGetObjectRelationships.Object";

            /// <summary>
            /// The canAddPolicy.Object constant
            /// </summary>
            internal const string CanAddPolicyObject = "canAddPolicy.Object";

            /// <summary>
            /// The canAddPolicy.Policy constant
            /// </summary>
            internal const string CanAddPolicyPolicy = "canAddPolicy.Policy";

            /// <summary>
            /// The canRemovePolicy.Object constant
            /// </summary>
            internal const string CanRemovePolicyObject = "canRemovePolicy.Object";

            /// <summary>
            /// The canRemovePolicy.Policy constant
            /// </summary>
            internal const string CanRemovePolicyPolicy = "canRemovePolicy.Policy";

            /// <summary>
            /// The canGetAppliedPolicies.Object constant
            /// </summary>
            internal const string CanGetAppliedPoliciesObject = "canGetAppliedPolicies.Object";

            /// <summary>
            /// The canGetACL.Object constant
            /// </summary>
            internal const string CanGetACLObject = "canGetACL.Object";

            /// <summary>
            /// The canApplyACL.Object constant
            /// </summary>
            internal const string CanApplyACLObject = "canApplyACL.Object";

            /// <summary>
            /// The id constant
            /// </summary>
            internal const string Id = "id";

            /// <summary>
            /// The boolean constant
            /// </summary>
            internal const string Boolean = "boolean";

            /// <summary>
            /// The integer constant
            /// </summary>
            internal const string Integer = "integer";

            /// <summary>
            /// The datetime constant
            /// </summary>
            internal const string Datetime = "datetime";

            /// <summary>
            /// The decimal constant
            /// </summary>
            internal const string Decimal = "decimal";

            /// <summary>
            /// The html constant
            /// </summary>
            internal const string Html = "html";

            /// <summary>
            /// The string constant
            /// </summary>
            internal const string String = "string";

            /// <summary>
            /// The uri constant
            /// </summary>
            internal const string Uri = "uri";

            /// <summary>
            /// Year, Date and Time are the three values the CMIS schema allows in the resolution
            /// element (Elements.Resolution) of a datetime property definition, all written in
            /// lowercase.
            /// </summary>
            internal const string Year = "year";

            /// <summary>
            /// Matches only the lowercase "date"; a value arriving as "Date" would not compare
            /// equal under ordinal string comparison.
            /// </summary>
            internal const string Date = "date";
            internal const string Time = "time";
        }
    }
}
