using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Used in CMIS 1.0. Defined by the CMIS spec.
	/// </summary>
	[Serializable]
	public sealed class CmisNameConstraintViolationException : CmisException
	{
		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="CmisNameConstraintViolationException" />
		///     class.
		/// </summary>
		public CmisNameConstraintViolationException() : base(0, ServiceException.NameConstraintViolation, "CMIS exception")
		{
		}

		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="CmisNameConstraintViolationException" />
		///     class.
		/// </summary>
		/// <param name="message">
		///     The message that describes
		///     the error.
		/// </param>
		public CmisNameConstraintViolationException(string message)
			: base(0, ServiceException.NameConstraintViolation, message)
		{
		}

		#region Serialization

		/// <summary>
		///     Initializes a new instance of the
		///     <see cref="CmisNameConstraintViolationException" />
		///     class.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The streaming context.</param>
		private CmisNameConstraintViolationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		#endregion
	}
}
