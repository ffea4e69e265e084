/*
 * Shared interface for types that carry a settable dictionary of extension entries keyed by name.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IExtensionData
    {
        IDictionary<string, object> Extensions { get; set; }
    }
}
