using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmeren.Cmis.Abstractions
{
    /// <summary>
    /// Base Type Definition
    /// </summary>
    public class TypeDefinitionBase : ITypeDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TypeDefinitionBase"/> class.
        /// </summary>
        protected TypeDefinitionBase()
        {

        }
        /// <summary>
        /// Gets or sets the id of the type definition. 
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905452'>2.2.4.2 Type Id Property</a>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the local name of the type definition in the source system.
        /// Required by repositories for registered types that are supported by multiple repositories but might have different names in each repository
        /// </summary>
        /// <value>
        /// The name of the local.
        /// </value>
        ///  <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905456'>2.2.4.6 Local Name Property</a>
        public string LocalName { get; set; }

        /// <summary>
        /// Gets or sets the local namespace of the type definition in the source system.
        /// Required by repositories for registered types that are supported by multiple repositories but might have different names in each repository
        /// </summary>
        /// <value>
        /// The namespace of the local.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905456'>2.2.4.6 Local Name Property</a>
        public string LocalNamespace { get; set; }

        /// <summary>
        /// Gets or sets the display name of the type definition.
        /// </summary>
        /// <value>
        /// The name of the display.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905453'>2.2.4.3 Display Name Property</a>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name of the query.
        /// </summary>
        /// <value>
        /// The name of the query.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905455'>2.2.4.5 Query Name Property</a>
        public string QueryName { get; set; }

        /// <summary>
        /// Gets or sets the description of the type.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905454'>2.2.4.4 Description Property</a>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the base type id.
        /// All types in a repository are derived from one of six base types available in all repositories:
        /// cmis:document, cmis:folder, cmis:relationship, cmis:policy, cmis:item, or cmis:secondary.
        /// </summary>
        /// <value>
        /// The base type id.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905518'>2.2.6 Base Types</a>
        public BaseTypeId BaseTypeId { get; set; }

        /// <summary>
        /// Gets or sets the parent type id.
        /// If this type is derived from another type, the parent type Id MUST be provided.
        /// The repository MUST report a parentId value of null for the six base types.
        /// </summary>
        /// <value>
        /// The parent type id.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905457'>2.2.4.7 Parent Type Id Property</a>
        public string ParentTypeId 
        {
            get
            {
                return this.parentTypeId;
            }
            set
            {
                // An empty string is stored as null, so "no parent" has a single form; for
                // example, setting "" and then reading gives null, as the base types expect.
                this.parentTypeId = string.IsNullOrEmpty(value) ? null : value;
            }
        }
        private string parentTypeId;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is creatable.
        /// Boolean value that determines whether this is an object type that can be directly used to create an object.
        /// If false the object type MUST be used either as a parent (derive another type from it) or only creation of the base type itself as a null value (i.e. no inheritance)
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is creatable; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905458'>2.2.4.8 Creatable Property</a>
        public bool IsCreatable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fileable.
        /// Boolean value that determines whether Objects of this type MUST be either contained by Folder Objects or MAY be the target/source of Relationship Objects. 
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is fileable; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905459'>2.2.4.9 Fileable Property</a>
        public bool IsFileable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is queryable.
        /// Boolean value that determines whether this type can be used in a query FROM clause.
        /// This has no relevance if the repository does not support the Query Capability.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is queryable; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905460'>2.2.4.10 Queryable Property</a>
        public bool IsQueryable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is controllable policy].
        /// Boolean value that determines whether instances of this type MUST support Policy application as
        /// defined by the Apply Policy service
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is controllable policy]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905461'>2.2.4.11 Controllable Policy Property</a>
        public bool IsControllablePolicy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is controllable acl].
        /// Boolean value that determines whether the instances of this type MUST support Access
        /// Control List application as defined by the Apply ACL service
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is controllable acl]; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905462'>2.2.4.12 Controllable Acl Property</a>
        public bool IsControllableAcl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fulltext indexed.
        /// Boolean value which MUST equal true if the Document content of this type of object is indexed for full text search. 
        /// This property MUST be false for all other types.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is fulltext indexed; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905463'>2.2.4.13 Fulltext Indexed Property</a>
        public bool IsFulltextIndexed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is included in supertype query.
        /// Determines whether instances of this subtype are included in queries in which the type is a supertype.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is included in supertype query; otherwise, <c>false</c>.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905464'>2.2.4.14 Included in Supertype Query Property</a>
        public bool IsIncludedInSupertypeQuery { get; set; }


        /// <summary>
        /// Gets or sets the extensions.
        /// Provider specific extensions.
        /// </summary>
        /// <value>
        /// The extensions.
        /// </value>
        public IDictionary<string, object> Extensions
        {
            // Returns the live dictionary, so callers can add entries directly.
            get
            {
                return this.extension;
            }
            set
            {
                // A new dictionary is created on every set, so the caller's dictionary is copied
                // and later changes to it are not reflected here.
                this.extension = new Dictionary<string, object>();
                this.extension.AddRange(value);
            }
        }
        /// <summary>
        /// Starts empty so Extensions is never null on a new instance.
        /// </summary>
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Gets a <see cref="ICollection{IPropertyDefinition}" /> containing all property definitions.
        /// </summary>
        /// <value>
        /// The property definitions.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905521'>2.2.3.1 Property Definitions</a>
        public ICollection<IPropertyDefinition> PropertyDefinitions
        {
            get
            {
                // A snapshot is taken on each read, so adding definitions afterwards does not
                // change a list already returned, and the list itself cannot be modified.
                return propertyDefintions.Values.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Determines whether a Property Definition for the specified propertyId is in the collection.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <returns>
        ///   <c>true</c> if this instance contains the definition for the specified propertyId; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsDefinition(string propertyId)
        {
            // The lookup is by exact, case-sensitive key, as is usual for a Dictionary keyed by
            // string; a null propertyId makes the dictionary throw ArgumentNullException.
            return propertyDefintions.ContainsKey(propertyId);
        }

        /// <summary>
        /// Gets the <see cref="IPropertyDefinition" /> with the specified propertyId.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <value>
        /// A <see cref="IPropertyDefinition"/> instance.
        /// </value>
        public IPropertyDefinition this[string propertyId]
        {
            get
            {
                // A missing id raises KeyNotFoundException rather than returning null; call
                // ContainsDefinition first when absence is expected.
                if (this.propertyDefintions.ContainsKey(propertyId))
                {
                    return this.propertyDefintions[propertyId];
                }
                else
                {
                    // The exception message is the literal text "propertyId", not the value that
                    // was looked up.
                    throw new KeyNotFoundException("propertyId");
                }
            }
        }

        /// <summary>
        /// Initializes the <see cref="TypeDefinitionBase"/> object with the <see cref="ITypeDefinition"/>
        /// </summary>
        /// <param name="typeDefinition">The type definition.</param>
        public virtual void Initialize(ITypeDefinition typeDefinition)
        {
            // Null input is rejected before any field is overwritten, so a failed call leaves the
            // instance unchanged.
            if (typeDefinition == null)
            {
                throw new ArgumentNullException("typeDefinition");
            }

            this.Id = typeDefinition.Id;
            this.LocalName = typeDefinition.LocalName;
            this.LocalNamespace = typeDefinition.LocalNamespace;
            this.DisplayName = typeDefinition.DisplayName;
            this.QueryName = typeDefinition.QueryName;
            this.Description = typeDefinition.Description;
            this.BaseTypeId = typeDefinition.BaseTypeId;
            // Goes through the ParentTypeId setter, so an empty parent id from the source is
            // stored as null.
            this.ParentTypeId = typeDefinition.ParentTypeId;

            this.IsCreatable = typeDefinition.IsCreatable;
            this.IsFileable = typeDefinition.IsFileable;
            this.IsQueryable = typeDefinition.IsQueryable;
            this.IsFulltextIndexed = typeDefinition.IsFulltextIndexed;
            this.IsIncludedInSupertypeQuery = typeDefinition.IsIncludedInSupertypeQuery;
            this.IsControllablePolicy = typeDefinition.IsControllablePolicy;
            this.IsControllableAcl = typeDefinition.IsControllableAcl;

            // Goes through the Extensions setter, so the source's dictionary is copied rather than
            // shared.
            this.Extensions = typeDefinition.Extensions;

            // Property definitions are merged into any that already exist, not replaced; a
            // matching id overwrites the entry and other existing entries stay. A null collection
            // adds nothing.
            if (typeDefinition.PropertyDefinitions != null)
            {
                foreach (IPropertyDefinition pd in typeDefinition.PropertyDefinitions)
                {
                    this.AddPropertyDefinition(pd);
                }
            }
        }

        /// <summary>
        /// Adds the property definition.
        /// </summary>
        /// <param name="propertyDefinition">The property definition.</param>
        public void AddPropertyDefinition(IPropertyDefinition propertyDefinition)
        {
            // A null definition or one without an id is ignored silently, because the id is the
            // dictionary key.
            if (propertyDefinition == null || propertyDefinition.Id == null)
            {
                return;
            }
            // The key is added first if missing and then assigned, so adding a definition with an
            // existing id replaces the earlier one instead of throwing.
            if (!propertyDefintions.ContainsKey(propertyDefinition.Id))
            {
                propertyDefintions.Add(propertyDefinition.Id, null);
            }
            propertyDefintions[propertyDefinition.Id] = propertyDefinition;
        }

        /// <summary>
        /// Keyed by property id; holds at most one definition per id, and the last one added wins.
        /// </summary>
        private readonly Dictionary<string, IPropertyDefinition> propertyDefintions = new Dictionary<string, IPropertyDefinition>();
    }
}
