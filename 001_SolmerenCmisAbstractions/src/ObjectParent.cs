/*
 * Links an object info to the relative path segment under which it sits in a parent, plus
 * extension data.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectParent : IObjectParent {
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Leaves Object null. The Object property has no check of its own, so only the
        /// three-argument constructor rejects a null object.
        /// </summary>
        public ObjectParent() {
        }

        public ObjectParent(IObjectInfo objectInfo, string relativePathSegment, IDictionary<string, object> extension) {
            Object = objectInfo ?? throw new ArgumentNullException("objectInfo");
            RelativePathSegment = relativePathSegment;
            // A null extension dictionary leaves Extensions empty, because the setter copies
            // through AddRange, which ignores null.
            Extensions = extension;
        }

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
        public IObjectInfo Object { get; set; }
        public string RelativePathSegment { get; set; }
    }
}
