/*
 * Abstract base for SAML request messages that adds the RespondWith list of qualified names. The
 * collection is created once and cannot be replaced, so callers fill it in place.
 */
using System.Collections.ObjectModel;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	internal abstract class SamlRequestMessage : SamlMessage
	{
		#region Fields

		readonly Collection<XmlQualifiedName> respondWith = new Collection<XmlQualifiedName>();

		#endregion Fields

		#region Constructors

		protected SamlRequestMessage(string id)
			: base(id)
		{
		}

		#endregion Constructors

		#region Properties

		public Collection<XmlQualifiedName> RespondWith
		{
			get { return this.respondWith; }
		}

		#endregion Properties
	}
}
