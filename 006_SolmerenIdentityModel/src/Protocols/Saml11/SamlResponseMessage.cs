/*
 * Abstract base for SAML response messages that adds the Recipient URI and the InResponseTo
 * identifier. Both have plain setters, accept null and stay null until set.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	internal abstract class SamlResponseMessage : SamlMessage
	{
		private string inResponseTo;
		private Uri recipient;

		#region Constructors

		protected SamlResponseMessage(string id)
			: base(id)
		{
		}

		#endregion Constructors

		#region Properties

		public Uri Recipient
		{
			get { return this.recipient; }
			set { this.recipient = value; }
		}

		public string InResponseTo
		{
			get { return this.inResponseTo; }
			set { this.inResponseTo = value; }
		}

		#endregion Properties
	}
}
