using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createRelationship Web Service request.
    /// </summary>
    public class CreateRelationshipRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Create Relationship request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="extension">The extension.</param>
        public CreateRelationshipRequest(RepositoryId repositoryId, IPropertyDictionary properties,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // Properties are required, and a null value throws before any optional value is
            // stored.
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
        }

        /// <summary>
        /// Creates a new instance of the Create Relationship request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="policies">The policies.</param>
        /// <param name="addAces">The ADD access controls.</param>
        /// <param name="removeAces">The REMOVE access controls.</param>
        /// <param name="extension">The extension.</param>
        public CreateRelationshipRequest(RepositoryId repositoryId, IPropertyDictionary properties,
            IEnumerable<string> policies, IAcl addAces,
            IAcl removeAces, IDictionary<string, object> extension = null)
            : this(repositoryId, properties, extension)
        {
            // Relationships take no folder argument. Policies and both ACL values are optional and
            // stored as given.
            Policies = policies;
            AddAces = addAces;
            RemoveAces = removeAces;
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        public IPropertyDictionary Properties { get; set; }

        /// <summary>
        /// Gets or sets the policies.
        /// </summary>
        public IEnumerable<string> Policies { get; set; }

        /// <summary>
        /// Gets or sets the ADD access controls.
        /// </summary>
        public IAcl AddAces { get; set; }

        /// <summary>
        /// Gets or sets the REMOVE access controls.
        /// </summary>
        public IAcl RemoveAces { get; set; }
    }
}
