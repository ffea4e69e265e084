/*
 * Signals a versioning fault: every constructor passes ServiceException.Versioning and code 0 to
 * the CmisException base.
 */
using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisVersioningException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisVersioningException()
			: base(0, ServiceException.Versioning, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs.
		/// </summary>
		public CmisVersioningException(string message)
			: base(0, ServiceException.Versioning, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisVersioningException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
