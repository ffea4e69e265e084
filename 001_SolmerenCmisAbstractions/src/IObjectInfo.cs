/*
 * The object data returned by the service calls. Allowable actions, relationships, ACL, policy ids
 * and renditions each match an include flag or filter on calls such as GetObject, and the base
 * type and the exact-ACL flag are nullable.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectInfo : IExtensionData
    {
        string Id { get; }
        BaseTypeId? BaseTypeId { get; }
        IPropertyDictionary Properties { get; }
        IAllowableActions AllowableActions { get; }
        ICollection<IObjectInfo> Relationships { get; }
        IChangeEvent ChangeEventInfo { get; }
        IAcl Acl { get; }
        bool? IsExactAcl { get; }
        ICollection<string> PolicyIds { get; }
        ICollection<IRendition> Renditions { get; }
    }
}
