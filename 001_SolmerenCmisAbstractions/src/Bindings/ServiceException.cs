/*
 * Defines the fault kinds a binding can report. The DataContract and EnumMember attributes make
 * serialization write each member as the lower-camel string given in its EnumMember value, not as
 * its C# name or number. Renaming a C# member does not change the serialized form. Changing an
 * EnumMember value changes both what is written and what is accepted when reading.
 */
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    /// <summary>
    /// The CMIS fault types; each member carries its name on the wire for fault details.
    /// </summary>
    [DataContract(Name = "enumServiceException", Namespace = "http://docs.oasis-open.org/ns/cmis/messaging/200908/")]
    public enum ServiceException
    {
        /// <summary>
        /// Members have no explicit numbers, so reordering them changes their integer values for
        /// any code that stores or casts them.
        /// </summary>
        [EnumMember(Value = "constraint")]
        Constraint,
        [EnumMember(Value = "contentAlreadyExists")]
        ContentAlreadyExists,
        [EnumMember(Value = "filterNotValid")]
        FilterNotValid,
        [EnumMember(Value = "invalidArgument")]
        InvalidArgument,
        [EnumMember(Value = "nameConstraintViolation")]
        NameConstraintViolation,
        [EnumMember(Value = "notSupported")]
        NotSupported,
        [EnumMember(Value = "objectNotFound")]
        ObjectNotFound,
        [EnumMember(Value = "permissionDenied")]
        PermissionDenied,
        [EnumMember(Value = "runtime")]
        Runtime,
        [EnumMember(Value = "storage")]
        Storage,
        [EnumMember(Value = "streamNotSupported")]
        StreamNotSupported,
        [EnumMember(Value = "updateConflict")]
        UpdateConflict,
        [EnumMember(Value = "versioning")]
        Versioning
    }
}
