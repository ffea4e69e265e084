/*
 * Holds the namespace and name that together identify a SAML attribute. Both are set at
 * construction and can be replaced later, but neither can ever be null, because the constructor
 * and both setters require non-null values.
 */
using System;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	internal class SamlAttributeDesignator
	{
		private string name;
		private string nameSpace;

		public SamlAttributeDesignator(string attributeNamespace, string attributeName)
		{
			Contract.Requires<ArgumentNullException>(attributeNamespace != null, "attributeNamespace");
			Contract.Requires<ArgumentNullException>(attributeName != null, "attributeName");

			name = attributeName;
			nameSpace = attributeNamespace;
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				Contract.Requires<ArgumentNullException>(value != null, "value");
				name = value;
			}
		}

		public string Namespace
		{
			get
			{
				return nameSpace;
			}

			set
			{
				Contract.Requires<ArgumentNullException>(value != null, "value");
				nameSpace = value;
			}
		}
	}
}
