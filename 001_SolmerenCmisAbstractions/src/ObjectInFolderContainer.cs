/*
 * A node of a folder tree that wraps one object-in-folder entry and its child containers. The
 * entry is copied at construction and exposed read-only through Object and PathSegment. Children
 * and extensions are copied into collections owned by the node.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectInFolderContainer : IObjectInFolderContainer {
        private readonly ObjectInFolder @object;
        private readonly ICollection<IObjectInFolderContainer> _children = new List<IObjectInFolderContainer>();
        private IDictionary<string, object> extension = new Dictionary<string, object>();
        public ObjectInFolderContainer(IObjectInFolder @object, ICollection<IObjectInFolderContainer> children, IDictionary<string, object> extension) {
            if (@object == null) {
                throw new ArgumentNullException("object");
            }

            // Copying the entry into a new ObjectInFolder means later changes to the caller's
            // entry are not seen here. The copy's constructor also throws if the entry's Object is
            // null.
            this.@object = new ObjectInFolder(@object.Object, @object.PathSegment, @object.Extensions);
            // Children are copied into this node's own list, and a null argument leaves the list
            // empty.
            Children = children;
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

        public ICollection<IObjectInFolderContainer> Children {
            get { return _children; }
            set {
                _children.Clear();
                // The list is cleared before copying, so assigning Children replaces the previous
                // child list instead of adding to it.
                _children.AddRange(value);
            }
        }

        public IObjectInfo Object {
            get { return @object?.Object; }
        }
        public string PathSegment {
            get { return @object?.PathSegment; }
        }

    }
}
