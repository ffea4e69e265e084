/*
 * The set of property types a repository lets new types declare.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface ICapabilityCreatablePropertyTypes : ISet<PropertyType>, IExtensionData
    {
    }
}
