using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Provides informations about relationship type.
	/// Represents all properties of an CMIS type that represents a relationship of two CmisObjects in a repository.
	/// 
	/// A specific relationship is an instance of this type. The relationship itself is modeled as a CmisObject instance.
	/// 
	/// If the repository supports relationship management, the relationship will be found in the AtomPub Repository Service 
	/// workspace root collection or as the child of the Query Service feed. 
	/// If the repository supports fileable Cmis objects, it will also be found via the getObjectRelationships method.
	/// If the repository supports policy management, it will also be found via the getRelationships method on any of the 
	/// CmisObject instances that are one of its source or target objects.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("RelationshipTypeDefinition ( BaseId={TypeId} Id={Id} DisplayName={DisplayName} [Extensions.Count={Extensions.Count}])")]
	public class RelationshipTypeDefinition : TypeDefinitionBase, IRelationshipTypeDefinition
	{
		/// <summary>
		/// Readonly and never replaced. The setters copy into these instances, so references handed
		/// out earlier stay current.
		/// </summary>
		private readonly ICollection<string> allowedSourceTypeIds = new Collection<string>();
		private readonly ICollection<string> allowedTargetTypeIds = new Collection<string>();

		/// <inheritdoc />
		public RelationshipTypeDefinition()
		{
			// This is the only constructor, so every instance starts as a relationship type.
			BaseTypeId = BaseTypeId.CmisRelationship;
		}

		/// <summary>
		/// Gets or sets the source types.
		/// 
		/// Contains the base types and sub-types that objects may play the role of a source of this relationship. 
		/// An empty list is equivalent to listing every object type that may play the role of a source (that is, 
		/// every type that has cmis:document, cmis:folder, cmis:policy, cmis:item or cmis:relationship as an ancestor). 
		/// If the list is not empty, it must only contain the "root" types and their sub-types; it never contains one of the 
		/// root types themselves.
		/// </summary>
		/// <value>The source types.</value>
		public ICollection<string> AllowedSourceTypeIds { get { return allowedSourceTypeIds; }
			// The list is cleared before copying. Assigning AllowedSourceTypeIds to itself
			// therefore leaves it empty, and the old ids are gone even if copying from value
			// fails. Duplicates and the root-type rule above are not checked.
			set { allowedSourceTypeIds.Clear();
					allowedSourceTypeIds.AddRange(value); } }

		/// <summary>
		/// Gets or sets the target types.
		/// 
		/// Contains the base types and sub-types that instances of this type may be targets of this relationship. 
		/// An empty list is equivalent to listing every object type that may play the role of a target (that is, every 
		/// type that has cmis:document, cmis:folder, cmis:policy, cmis:item or cmis:relationship as an ancestor). 
		/// If the list is not empty, it must only contain the "root" types and their sub-types; it never contains 
		/// one of the root types themselves.
		/// </summary>
		/// <value>The target types.</value>
		public ICollection<string> AllowedTargetTypeIds { get { return allowedTargetTypeIds; }
			// Same clear-then-copy rule as AllowedSourceTypeIds. An empty list here means any type
			// may be a target, not none.
			set { allowedTargetTypeIds.Clear();
					allowedTargetTypeIds.AddRange(value); } }
	}
}
