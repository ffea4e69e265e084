/*
 * Signals a bad argument: every constructor passes ServiceException.InvalidArgument and code 0 to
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
	public sealed class CmisInvalidArgumentException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisInvalidArgumentException()
			: base(0, ServiceException.InvalidArgument, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs from the default form.
		/// </summary>
		public CmisInvalidArgumentException(string message)
			: base(0, ServiceException.InvalidArgument, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisInvalidArgumentException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		#endregion
	}
}
