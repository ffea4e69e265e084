/*
 * Signals an update conflict: every constructor passes ServiceException.UpdateConflict and code 0
 * to the CmisException base.
 */
using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisUpdateConflictException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisUpdateConflictException()
			: base(0, ServiceException.UpdateConflict, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs from the default form.
		/// </summary>
		public CmisUpdateConflictException(string message)
			: base(0, ServiceException.UpdateConflict, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisUpdateConflictException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
