/*
 * Signals a CMIS constraint fault: every constructor passes ServiceException.Constraint to the
 * CmisException base, together with a code and a message.
 */
using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisConstraintException : CmisException
	{
		/// <summary>
		/// Uses code 0 and the generic message.
		/// </summary>
		public CmisConstraintException()
			: base(0, ServiceException.Constraint, "CMIS exception")
		{
		}

		/// <summary>
		/// Only this exception type lets the caller choose the code; the others always pass 0.
		/// </summary>
		public CmisConstraintException(int code, string message)
			: base(code, ServiceException.Constraint, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base reads FaultCode and FaultType back from the stored
		/// data.
		/// </summary>
		private CmisConstraintException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
