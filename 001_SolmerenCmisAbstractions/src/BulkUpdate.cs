/*
 * Holds the inputs of one bulk update: object ids with their change tokens, the properties to set,
 * secondary type ids to add or remove, and extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions {
    public class BulkUpdate : IBulkUpdate {

        private IDictionary<string, object> extension = new Dictionary<string, object>();
        
        public ICollection<IObjectIdChangeToken> ObjectIdAndChangeToken { get; set; }
        public IPropertyDictionary Properties { get; set; }
        public ICollection<string> AddSecondaryTypeIds { get; set; }
        public ICollection<string> RemoveSecondaryTypeIds { get; set; }
        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                // The setter copies the pairs into a new dictionary, so later edits to the
                // caller's dictionary don't show here; null gives an empty dictionary.
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
