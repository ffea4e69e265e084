/*
 * Signals an invalid property filter: every constructor passes ServiceException.FilterNotValid and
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
	public sealed class CmisFilterNotValidException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisFilterNotValidException()
			: base(0, ServiceException.FilterNotValid, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs from the default form.
		/// </summary>
		public CmisFilterNotValidException(string message)
			: base(0, ServiceException.FilterNotValid, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base reads back FaultCode and FaultType.
		/// </summary>
		private CmisFilterNotValidException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
