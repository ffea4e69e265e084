namespace Solmeren.Edk.Abstractions
{
    /// <summary>
    /// Keys of the extension values the service reads and writes beside the CMIS elements; each
    /// key is the name of the element it travels in.
    /// </summary>
    public static class EdkExtensionKeys
    {
        /// <summary>
        /// getObjectByPath: create the folders of the path that do not exist (bool).
        /// </summary>
        public static readonly string GetObjectByPath_CreateMissingFolderKey = "createMissingFolders";

        /// <summary>
        /// moveObject: retention date as a Windows file time in UTC (long).
        /// </summary>
        public static readonly string MoveObject_RetentionDateKey = "retentionDate";

        /// <summary>
        /// Content stream: MD5 checksum of the content (string).
        /// </summary>
        public static readonly string ContentStream_Md5Key = "md5";

        /// <summary>
        /// ACL: remove the inherited access control entries (bool).
        /// </summary>
        public static readonly string AccessControlList_RemoveInheritedKey = "removeInherited";
    }
}
