/*
 * Signals a storage fault: every constructor passes ServiceException.Storage and code 0 to the
 * CmisException base.
 */
using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisStorageException : CmisException
	{
		/// <summary>
		/// Uses the generic message.
		/// </summary>
		public CmisStorageException()
			: base(0, ServiceException.Storage, "CMIS exception")
		{
		}

		/// <summary>
		/// Only the message differs.
		/// </summary>
		public CmisStorageException(string message)
			: base(0, ServiceException.Storage, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisStorageException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
