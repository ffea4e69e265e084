using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// deleteTree Web Service response.
    /// </summary>
    public class DeleteTreeResponse : Collection<ObjectId>, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// The field starts as an empty dictionary, so Extensions is not null before the
        /// constructor assigns it.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Creates a new instance of the Delete Tree response message.
        /// </summary>
        /// <param name="items">The object id values.</param>
        /// <param name="extension">The extension.</param>
        public DeleteTreeResponse(IEnumerable<ObjectId> items, IDictionary<string, object> extension)
        {
            // Ids are added before the extensions are set, in the order the enumerable yields
            // them.
            this.AddRange(items);
            Extensions = extension;
        }

        /// <summary>
        /// Gets or sets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public IDictionary<string, object> Extensions
        {
            get => extension;
            set {
                // Each set replaces the field with a fresh dictionary, so the caller's dictionary
                // object is never shared.
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
