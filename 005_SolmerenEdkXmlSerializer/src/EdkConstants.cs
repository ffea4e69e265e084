/*
 * Holds the fixed XML names used to write EDK messages: one namespace with its prefix, and the
 * local names of the EDK request, response and field elements. The nested Elements class is read
 * by the serializer writer alongside the CMIS constants it borrows.
 */
namespace Solmeren.Edk.XmlSerializer
{
    public static class EdkConstants
    {
        internal const string EdkMessageNamespace = "http://records.example/EDKService/v1-1";

        internal const string EdkPrefix = "edk";

        /// <summary>
        /// The reader's name for the same namespace the writer writes in.
        /// </summary>
        internal const string EdkServicesNamespace = EdkMessageNamespace;

        /// <summary>
        /// These are local names only. Callers pair each one with EdkPrefix and
        /// EdkMessageNamespace, except Content, which is written in the CMIS message namespace.
        /// </summary>
        public static class Elements
        {
            public static readonly string Content = "content";

            public static readonly string DocumentId = "documentId";

            public static readonly string RepositoryId = "repositoryId";

            public static readonly string TransactionId = "transactionId";

            public static readonly string SystemId = "systemId";

            public static readonly string UserId = "userId";

            /// <summary>
            /// The folder and archive request names end in Request, but the two user-folder request
            /// names do not, so each is written exactly as given here.
            /// </summary>
            public static readonly string GetOrCreateFolder = "getOrCreateFolderRequest";

            public static readonly string GetOrCreateFolderResponse = "getOrCreateFolderResponse";

            public static readonly string SetArchivedOn = "setArchivedOnRequest";

            public static readonly string SetArchivedOnResponse = "setArchivedOnResponse";

            public static readonly string GetOrCreateUserFolder = "getOrCreateUserFolder";

            public static readonly string GetOrCreateUserFolderResponse = "getOrCreateUserFolderResponse";

            public static readonly string GetOrCreateCurrentUserFolder = "getOrCreateCurrentUserFolder";

            public static readonly string GetOrCreateCurrentUserFolderResponse = "getOrCreateCurrentUserFolderResponse";
        }
    }
}
