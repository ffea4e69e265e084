using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// moveObject Web Service response.
    /// </summary>
    public class MoveObjectResponse : ObjectId, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// The field starts as an empty dictionary, so Extensions is not null before the
        /// constructor assigns it.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Creates a new instance of the Move Object response message.
        /// </summary>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public MoveObjectResponse(string objectId, IDictionary<string, object> extension)
            : base(objectId)
        {
            // Extensions are copied through the property setter rather than stored by reference.
            Extensions = extension;
        }

        /// <summary>
        /// Gets or sets the extensions.
        /// </summary>
        /// <value>The extensions.</value>
        public IDictionary<string, object> Extensions
        {
            get => extension;
            set
            {
                // Each set replaces the field with a fresh dictionary, so the caller's dictionary
                // object is never shared.
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
