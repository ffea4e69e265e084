using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Principal.
	/// </summary>
	/// <inheritdoc />
	public class Principal : IPrincipal
	{
		private string principalId;
		private IDictionary<string, object> extension = new Dictionary<string, object> ();

		/// <inheritdoc />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.Principal"/> class.
		/// </summary>
		[Obsolete("Use other constructor overload.")]
		public Principal()
		{ }

		/// <inheritdoc />
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.Principal"/> class.
		/// </summary>
		/// <param name="principalId"></param>
		public Principal(string principalId)
		{
			PrincipalId = principalId;
		}

		/// <summary>
		/// Gets foreign data structures.
		/// </summary>
		/// <value>The extensions.</value>
		public IDictionary<string, object> Extensions {
			get { return extension; }
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}

		/// <summary>
		/// Gets or sets the principal identifier.
		/// </summary>
		/// <value>The principal identifier.</value>
		/// <exception cref="ArgumentNullException">when remove principal.</exception>
		public string PrincipalId {
			get { return principalId; }
			// Validation runs before the assignment, so a rejected null leaves the previous id in
			// place. An empty string is accepted.
			set { ValidatePrincipal (value);
					principalId = value; }
		}

		private void ValidatePrincipal(string principalId)
		{
            if (principalId == null)
                throw new ArgumentNullException("principalId");
		}
	}
}
