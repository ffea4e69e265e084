/*
 * Plain data holder for what a CMIS repository reports it can do. It keeps enum-valued
 * capabilities for content stream updates, changes, renditions, query, join, ACL and ordering,
 * bool flags for navigation, filing, PWC and version search, and object references for
 * type-creation settings. Nothing is validated or computed, so callers set and read each value
 * directly.
 */
using System.Collections.Generic;
namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Repository capabilities.
	/// </summary>
	public class RepositoryCapabilities : IRepositoryCapabilities
	{
		private IDictionary<string, object> @extension = new Dictionary<string, object> ();

		public RepositoryCapabilities ()
		{}

		public CapabilityContentStreamUpdates ContentStreamUpdatesCapability { get; set; }
		public CapabilityChanges ChangesCapability { get; set; }
		public CapabilityRendition RenditionsCapability { get; set; }
		public bool IsGetDescendantsSupported { get; set; }
		public bool IsGetFolderTreeSupported { get; set; }
		public bool IsMultifilingSupported { get; set; }
		public bool IsUnfilingSupported { get; set; }
		public bool IsVersionSpecificFilingSupported { get; set; }
		public bool IsPwcSearchableSupported { get; set; }
		public bool IsPwcUpdatableSupported { get; set; }
		public bool IsAllVersionsSearchableSupported { get; set; }
		public CapabilityQuery QueryCapability { get; set; }
		public CapabilityJoin JoinCapability { get; set; }
		/// <summary>
		/// Unlike the other enum capabilities, AclCapability is nullable and starts as null, so an
		/// unset value differs from every enum member.
		/// </summary>
		public CapabilityAcl? AclCapability { get; set; }
		public CapabilityOrderBy OrderByCapability { get; set; }
		/// <summary>
		/// These two object references stay null until set, because nothing in this class creates
		/// them.
		/// </summary>
		public ICapabilityNewTypeSettableAttributes NewTypeSettableAttributesCapability { get; set; }
		public ICapabilityCreatablePropertyTypes CreatablePropertyTypesCapability { get; set; }
		public IDictionary<string, object> Extensions {
			get { return extension; }
			// Assigning builds a new dictionary filled through AddRange, so the instance does not
			// keep the caller's dictionary object.
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}
	}
}
