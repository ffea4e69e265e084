/*
 * Links an object info to the path segment that names it inside a folder, plus extension data. The
 * Object setter rejects null.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectInFolder : IObjectInFolder {
        private IObjectInfo objectInfo;
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// This constructor leaves Object null because it never goes through the validating setter,
        /// so the value stays null until it is assigned.
        /// </summary>
        public ObjectInFolder() {
        }

        public ObjectInFolder(IObjectInfo objectInfo, string pathSegment, IDictionary<string, object> extension) {
            Object = objectInfo;
            PathSegment = pathSegment;
            // A null extension dictionary ends up empty, because the setter copies through
            // AddRange, which ignores null.
            Extensions = extension;
        }

        public IObjectInfo Object {
            get { return objectInfo; }
            set {
                ValidateObjectInfo(value);
                objectInfo = value;
            }
        }

        public string PathSegment { get; set; }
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

        /// <summary>
        /// Used by the Object setter, so both the three-argument constructor and any later
        /// assignment throw on a null object.
        /// </summary>
        private void ValidateObjectInfo(IObjectInfo objectInfo) {
            if (objectInfo == null) {
                throw new ArgumentNullException("objectInfo");
            }
        }
    }
}
