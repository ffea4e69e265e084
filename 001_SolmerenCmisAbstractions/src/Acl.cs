using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions {
    /// <summary>
    /// Aces has no setter. Entries are added or removed on the returned collection.
    /// </summary>
    public class Acl : IAcl {
        private readonly ICollection<IAce> aces = new Collection<IAce>();
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        public Acl() {
        }

        /// <summary>
        /// A null sequence yields an empty ACL instead of an exception.
        /// </summary>
        public Acl(IEnumerable<IAce> aces) {
            this.aces.AddRange(aces);
        }

        /// <summary>
        /// Gets the ACEs (access control entries) that are attached to this instance.
        /// </summary>
        public virtual ICollection<IAce> Aces {
            get { return aces; }
        }

        /// <summary>
        /// Gets or sets whether the list of ACEs is exact. If <c>false</c>, then this list of may be a subset.
        /// </summary>
        /// <value><see langword="true"/> if exact access control element; if <see langword="false"/> then there may be list subset.</value>
        public virtual bool? IsExact { get; set; }

        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            // Copies into a fresh dictionary, and null leaves it empty.
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }
    }
}
