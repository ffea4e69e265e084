/*
 * A tree node for type definitions: one definition, its child nodes and extension data. None of
 * its members are validated.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions {
    public class ObjectTypeContainer : ITypeDefinitionContainer {
        private readonly ICollection<ITypeDefinitionContainer> _children = new List<ITypeDefinitionContainer>();
        private IDictionary<string, object> extension = new Dictionary<string, object>();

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

        public ITypeDefinition TypeDefinition { get; set; }

        public ICollection<ITypeDefinitionContainer> Children {
            get {
                return _children;
            }
            // Assigning Children clears the existing list and then copies the given nodes into it.
            // A null argument leaves the list empty.
            set {
                _children.Clear();
                _children.AddRange(value);
            }
        }
    }
}
