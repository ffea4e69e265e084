using System.Collections.Generic;
using System.Runtime.Serialization;
using Solmeren.Cmis.Constants;
using Solmeren.Cmis.Abstractions;
using System;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions {
    /// <summary>
    /// A set of allowable action strings with extension data.
    /// </summary>
    [Serializable]
    public class AllowableActions : HashSet<string>, IAllowableActions {

        /// <summary>
        /// As a HashSet, adding the same action twice keeps a single entry.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AllowableActions"/> class.
        /// </summary>
        public AllowableActions() {}

        /// <summary>
        /// Required to deserialize a serializable HashSet subclass. Only the set items are
        /// restored, and Extensions starts empty.
        /// </summary>
        protected AllowableActions(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
