/*
 * A map of properties keyed by string, with a read-only indexer. Add takes only the property, so
 * the key is taken from the property rather than passed separately.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyDictionary : IEnumerable<KeyValuePair<string, IProperty>>, IExtensionData
    {
        void Add(IProperty value);
        ICollection<string> Keys { get; }
        ICollection<IProperty> Values { get; }
        IProperty this[string key] { get; }
        int Count { get; }
        bool ContainsKey(string key);
        bool TryGetValue(string key, out IProperty value);
    }
}
