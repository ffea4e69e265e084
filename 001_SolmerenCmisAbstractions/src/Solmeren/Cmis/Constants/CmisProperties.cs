/*
 * Property id strings used as keys into property dictionaries; ObjectInfo reads its Id and
 * BaseTypeId through the ObjectId and BaseTypeId keys. These are static readonly fields, not
 * const, so they can't appear in switch case labels or attribute arguments. They are read at run
 * time instead of being copied into calling code.
 */
namespace Solmeren.Cmis.Constants {
    public static class CmisProperties {
        public static readonly string Name = "cmis:name";
        public static readonly string Description = "cmis:description";
        public static readonly string ObjectId = "cmis:objectId";
        public static readonly string BaseTypeId = "cmis:baseTypeId";
        public static readonly string ObjectTypeId = "cmis:objectTypeId";
        public static readonly string SecondaryObjectTypeIds = "cmis:secondaryObjectTypeIds";
        public static readonly string CreatedBy = "cmis:createdBy";
        public static readonly string CreationDate = "cmis:creationDate";
        public static readonly string LastModifiedBy = "cmis:lastModifiedBy";
        public static readonly string LastModificationDate = "cmis:lastModificationDate";
        public static readonly string ChangeToken = "cmis:changeToken";
        public static readonly string ParentId = "cmis:parentId";
        public static readonly string Path = "cmis:path";
        /// <summary>
        /// The key string ends in "ObjectTypeIds" although the member name does not, so look this
        /// key up through the field, not by its name.
        /// </summary>
        public static readonly string AllowedChildObjectTypes = "cmis:allowedChildObjectTypeIds";
        public static readonly string IsImmutable = "cmis:isImmutable";
        public static readonly string IsLatestVersion = "cmis:isLatestVersion";
        public static readonly string IsMajorVersion = "cmis:isMajorVersion";
        public static readonly string IsLatestMajorVersion = "cmis:isLatestMajorVersion";
        public static readonly string IsPrivateWorkingCopy = "cmis:isPrivateWorkingCopy";
        public static readonly string VersionLabel = "cmis:versionLabel";
        public static readonly string VersionSeriesId = "cmis:versionSeriesId";
        public static readonly string IsVersionSeriesCheckedOut = "cmis:isVersionSeriesCheckedOut";
        public static readonly string VersionSeriesCheckedOutBy = "cmis:versionSeriesCheckedOutBy";
        public static readonly string VersionSeriesCheckedOutId = "cmis:versionSeriesCheckedOutId";
        /// <summary>
        /// The value spells "checkin" in lower case, unlike the member name's CheckIn. Key
        /// comparisons are exact, so only the field value matters.
        /// </summary>
        public static readonly string CheckInComment = "cmis:checkinComment";
        public static readonly string ContentStreamLength = "cmis:contentStreamLength";
        public static readonly string ContentStreamMimeType = "cmis:contentStreamMimeType";
        public static readonly string ContentStreamFileName = "cmis:contentStreamFileName";
        public static readonly string ContentStreamId = "cmis:contentStreamId";
        public static readonly string SourceId = "cmis:sourceId";
        public static readonly string TargetId = "cmis:targetId";
        public static readonly string ParentTypeId = "cmis:parentTypeId";
        public static readonly string PolicyText = "cmis:policyText";
    }
}
