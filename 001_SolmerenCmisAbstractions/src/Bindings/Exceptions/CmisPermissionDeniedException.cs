/*
 * Signals a refused permission: every constructor passes ServiceException.PermissionDenied and
 * code 0 to the CmisException base.
 */
using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisPermissionDeniedException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisPermissionDeniedException()
			: base(0, ServiceException.PermissionDenied, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs from the default form.
		/// </summary>
		public CmisPermissionDeniedException(string message)
			: base(0, ServiceException.PermissionDenied, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base reads back FaultCode and FaultType.
		/// </summary>
		private CmisPermissionDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
