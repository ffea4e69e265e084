using System;
using Solmeren.Cmis.Constants;
using Solmeren.Cmis.Abstractions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;

namespace Solmeren.Cmis.Abstractions {
    /// <summary>
    /// Aces represent how a permission on some object was obtained. They contain the name of the
    /// authorized user (which could be a group name) and a set of permissions.
    /// <p>
    /// The repository MAY include extensions in the Ace object to indicate <tt>how</tt> a direct permission was
    /// inherited.
    /// </summary>
    public class Ace : IAce, IExtensionData {
        private IPrincipal principal;
        /// <summary>
        /// This collection instance is never replaced. The Permissions setter refills it, so a
        /// reference taken from the getter sees later assignments.
        /// </summary>
        private readonly ICollection<string> permissions = new Collection<string>();
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        public Ace(IPrincipal principal) {
            Principal = principal;
        }

        /// <summary>
        /// ValidatePrincipal sees the new Principal object, which is never null, so a null
        /// principalId is not rejected here.
        /// </summary>
        public Ace(String principalId) : this(new Principal(principalId)) {
        }

        public Ace(IPrincipal principal, IEnumerable<string> permission)
            : this(principal) {
            // A null permission list ends up as an empty collection, because AddRange in the
            // setter ignores null.
            Permissions = permission != null ? permission.ToList() : null;
        }

        public Ace(String principalId, IEnumerable<string> permission)
            : this(new Principal(principalId), permission) {
        }

        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            // Copies the entries into a fresh dictionary, so later changes to the caller's
            // dictionary do not show here. Null gives an empty one, and the values themselves are
            // shared.
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }

        /// <summary>
        /// Gets or sets the principal (which could be a group name) to whom the permissions apply.
        /// </summary>
        public IPrincipal Principal {
            get { return principal; }
            // Throws ArgumentNullException on null, so every constructed Ace has a principal.
            set {
                ValidatePrincipal(value);
                principal = value;
            }
        }


        /// <summary>
        /// Gets or sets the permissions that are attached to this instance.
        /// </summary>
        public ICollection<string> Permissions {
            get { return permissions; }
            set {
                permissions.Clear();
                permissions.AddRange(value);
            }
        }

        /// <summary>
        /// Gets or sets whether the permission is a direct permission.
        /// </summary>
        /// <value><see langword="true"/> if this instance is a direct permission; otherwise, <see langword="false"/>.</value>
        public bool IsDirect { get; set; }

        private void ValidatePrincipal(IPrincipal principal) {
            if (principal == null) {
                throw new ArgumentNullException("principal");
            }
        }
    }
}
