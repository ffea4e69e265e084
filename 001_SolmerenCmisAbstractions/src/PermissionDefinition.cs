using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Permission definition
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("PermissionDefinition( Id={Id} Description={Description} [Extensions.Count={Extensions.Count}] )")]
	public class PermissionDefinition : IPermissionDefinition
	{
		/// <summary>
		/// The Extensions setter replaces this dictionary with a new one and never stores the
		/// caller's.
		/// </summary>
		private IDictionary<string, object> extension = new Dictionary<string, object> ();

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.PermissionDefinition"/> class.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="description">Description.</param>
		public PermissionDefinition(string id, string description)
		{
			// Only the id is required. A null description is kept as given.
			Id = id ?? throw new ArgumentNullException ("id");
			Description = description;
		}

		/// <summary>
		/// Gets foreign data structures.
		/// </summary>
		/// <value>The extensions.</value>
		public IDictionary<string, object> Extensions {
			get { return extension; }
			// The passed dictionary is not kept. Its entries go into a fresh dictionary, so one
			// obtained earlier from the getter no longer belongs to this object.
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}

		/// <summary>
		/// Gets the permission id.
		/// </summary>
		/// <value>The identifier.</value>
		public string Id { get; set; }

		/// <summary>
		/// Gets the permission description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; set; }
	}
}
