using Solmeren.Cmis.Abstractions.Bindings.Internals;
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Wrap the response data for the GetContentChanges call.
    /// </summary>
    public class GetContentChangesResponse : ObjectCollection, IResponseMessage, IExtensionData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetContentChangesResponse"/> class.
        /// </summary>
        /// <param name="changeLogToken"></param>
        /// <param name="hasMoreItems">Flag whether more items are available.</param>
        /// <param name="numItems">Number of items available in the collection.</param>
        /// <param name="objects">Object collection.</param>
        /// <param name="extension">The extension.</param>
        public GetContentChangesResponse(IEnumerable<IObjectInfo> objects, string changeLogToken, bool hasMoreItems, long? numItems, IDictionary<string, object> extension)
        {
            // Items are added before the paging fields are set; a null objects argument is passed
            // to AddRange unchecked.
            this.AddRange(objects);
            // This is the token to use for the next request, not the one that was passed in.
            this.ChangeLogToken = changeLogToken;
            this.NumItems = numItems;
            this.HasMoreItems = hasMoreItems;
            // Copied into a new dictionary by the setter below.
            this.Extensions = extension;
        }

        #region IExtensionData Members
        /// <summary>
        /// Collection of extensions
        /// </summary>
        public IDictionary<string, object> Extensions
        {
            // Returns the live dictionary, so callers can add entries directly.
            get
            {
                return this.extension;
            }
            set
            {
                // A new dictionary is created on every set, so the caller's instance is never
                // kept.
                this.extension = new Dictionary<string, object>();
                this.extension.AddRange(value);
            }
        }
        /// <summary>
        /// Starts empty so the getter is never null.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();
        #endregion
        /// <summary>
        /// Gets or sets the the change log token.
        /// </summary>
        /// <value>
        /// The changeLogToken.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905173'>
        /// 2.1.15.2 Output</a>
        public string ChangeLogToken { get; set; }
    }

}
