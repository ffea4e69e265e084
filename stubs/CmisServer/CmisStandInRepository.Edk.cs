// Stands in for the Edk extension of the repository (CmisStandInServer in Edk mode): ids in the
// Edk form (URN:IVIS:<6 digits>:EDK|DOC|FLD|REL-<7 digits>), the advanced service's operations and
// getObjectByPath's createMissingFolders flag, all carried out on the same in-memory objects.
using System;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Edk.Abstractions;
using Solmeren.Edk.Abstractions.Bindings.Messaging;

namespace Solmeren.Stubs.CmisServer
{
    public sealed partial class CmisStandInRepository
    {
        public const string EdkRepositoryId = "URN:IVIS:123456:EDK-1234567";
        public const string EdkRootFolderId = "URN:IVIS:123456:FLD-0000000";

        /// <summary>The property setArchivedOn sets to the time of the call (UTC).</summary>
        public const string ArchivedOnProperty = "edk:archivedOn";

        /// <summary>User folders are /Users/&lt;user id&gt;.</summary>
        public const string UsersFolderPath = "/Users/";

        private readonly bool edk;

        /// <summary>Documents and everything else that is no folder or relationship get DOC.</summary>
        private static string EdkId(string baseType, int number)
        {
            string prefix = baseType == Folder ? "FLD" : baseType == Relationship ? "REL" : "DOC";
            return "URN:IVIS:123456:" + prefix + "-" + number.ToString("D7", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Carries out the Edk requests; null for every other request.</summary>
        private IMessage ExecuteEdk(IMessage request, string user)
        {
            switch (request)
            {
                case GetOrCreateFolderRequest r:
                    return new CreateFolderResponse(AsFolder(ByPath(r.Path, true)).Id, null);
                case SetArchivedOnRequest r:
                {
                    Entry document = Object(r.DocumentId, Document);
                    document.Extra[ArchivedOnProperty] = new PropertyDateTime(Definition(ArchivedOnProperty, PropertyType.DateTime), new[] { DateTime.UtcNow });
                    Changed(document);
                    return new UpdatePropertiesResponse(new ObjectId(document.Id), Token(document), null);
                }
                case GetOrCreateUserFolderRequest r:
                    return new GetOrCreateUserFolderResponse(Info(AsFolder(ByPath(UsersFolderPath + r.UserId, true)), r.Filter));
                case GetOrCreateCurrentUserFolderRequest r:
                    return new GetOrCreateCurrentUserFolderResponse(Info(AsFolder(ByPath(UsersFolderPath + (user ?? "anonymous"), true)), r.Filter));
            }

            return null;
        }

        private static bool CreatesMissingFolders(GetObjectByPathRequest request)
        {
            return request.Extensions != null
                && request.Extensions.TryGetValue(EdkExtensionKeys.GetObjectByPath_CreateMissingFolderKey, out object value)
                && Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static Entry AsFolder(Entry entry)
        {
            if (entry.BaseType != Folder) throw Invalid(entry.Name + " is not a folder.");
            return entry;
        }
    }
}
