/*
 * Signals a missing object: every constructor passes ServiceException.ObjectNotFound and code 0 to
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
	public sealed class CmisObjectNotFoundException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisObjectNotFoundException()
			: base(0, ServiceException.ObjectNotFound, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs from the default form.
		/// </summary>
		public CmisObjectNotFoundException(string message)
			: base(0, ServiceException.ObjectNotFound, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
