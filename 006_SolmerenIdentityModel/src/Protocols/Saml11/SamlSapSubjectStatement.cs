/*
 * A subject statement that exists only as an in-memory object. It can be built with or without a
 * subject, but reading and writing its XML both throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	public class SamlSapSubjectStatement : SamlSubjectStatement
	{
		#region Public Constructors

		public SamlSapSubjectStatement()
		{
		}

		public SamlSapSubjectStatement(SamlSubject samlSubject)
			: base(samlSubject)
		{
		}

		#endregion Public Constructors

		#region Public Methods and Operators

		/// <exception cref="System.NotSupportedException">Reading this statement is not supported.</exception>
		public override void ReadXml(XmlDictionaryReader reader, SamlSerializer samlSerializer, SecurityTokenSerializer keyInfoSerializer, SecurityTokenResolver outOfBandTokenResolver)
		{
			throw new NotSupportedException();
		}

		/// <exception cref="System.NotSupportedException">Writing this statement is not supported.</exception>
		public override void WriteXml(XmlDictionaryWriter writer, SamlSerializer samlSerializer, SecurityTokenSerializer keyInfoSerializer)
		{
			throw new NotSupportedException();
		}

		#endregion Public Methods and Operators

		#region Other Methods

		/// <summary>
		/// Adds nothing, so this statement contributes no claims to the list it is given.
		/// </summary>
		protected override void AddClaimsToList(IList<Claim> claims)
		{
		}
		#endregion Other Methods

	}
}
