/*
 * A hash set of creatable property types that also carries extension data; adding the same type
 * twice keeps only one entry.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions
{
    [Serializable]
    public class CapabilityCreatablePropertyTypes : HashSet<PropertyType>, ICapabilityCreatablePropertyTypes
    {
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        public CapabilityCreatablePropertyTypes() {}

        /// <summary>
        /// The serialization constructor hands the set's state to the HashSet base, and the
        /// extension field keeps its empty initial dictionary.
        /// </summary>
        protected CapabilityCreatablePropertyTypes (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

        public IDictionary<string, object> Extensions
        {
            get { return extension; }
            set
            {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
