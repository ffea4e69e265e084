/*
 * Signals that content already exists: both public constructors fix
 * ServiceException.ContentAlreadyExists as the fault type on the CmisException base.
 */
using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisContentAlreadyExistsException : CmisException
	{
		/// <summary>
		/// Uses code 0 and the generic message.
		/// </summary>
		public CmisContentAlreadyExistsException() : base(0, ServiceException.ContentAlreadyExists, "CMIS exception")
		{
		}

		/// <summary>
		/// The code stays 0; only the message varies.
		/// </summary>
		public CmisContentAlreadyExistsException(string message) : base(0, ServiceException.ContentAlreadyExists, message)
		{
		}

		#region Serialization

		/// <summary>
		/// Deserialization constructor; the base restores the code and fault type.
		/// </summary>
		private CmisContentAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		#endregion
	}
}
