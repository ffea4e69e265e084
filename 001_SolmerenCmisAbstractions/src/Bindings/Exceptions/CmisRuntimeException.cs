/*
 * Signals a general runtime fault: every constructor passes ServiceException.Runtime and code 0 to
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
	public sealed class CmisRuntimeException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisRuntimeException()
			: base(0, ServiceException.Runtime, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs.
		/// </summary>
		public CmisRuntimeException(string message)
			: base(0, ServiceException.Runtime, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisRuntimeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
