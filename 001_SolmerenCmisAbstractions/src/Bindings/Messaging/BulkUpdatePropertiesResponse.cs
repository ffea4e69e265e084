using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Bulk Update Properties response message.
    /// </summary>
    public class BulkUpdatePropertiesResponse : Collection<IObjectIdChangeToken>, IResponseMessage,
        IExtensionData
    {
        /// <summary>
        /// The field starts as an empty dictionary, so Extensions is not null before the
        /// constructor assigns it.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Creates a new instance of the Bulk Update Properties response message.
        /// </summary>
        /// <param name="objects">The objects.</param>
        /// <param name="extension">The extension.</param>
        public BulkUpdatePropertiesResponse(IEnumerable<IObjectIdChangeToken> objects, IDictionary<string, object> extension)
        {
            // Objects are added before the extensions are set. The order of the collection follows
            // the enumerable.
            this.AddRange(objects);
            Extensions = extension;
        }

        /// <summary>
        /// Gets or sets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public IDictionary<string, object> Extensions { get => extension; set
            {
                // The setter always allocates a new dictionary, so the field never holds the
                // caller's dictionary object itself. The getter returns this internal dictionary,
                // which callers may modify.
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
