using System;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Exceptions
{
	/// <summary>
	///     Representation of a CMIS exception.
	/// </summary>
	[Serializable]
	public class CmisException : Exception
	{
		/// <summary>
		/// Both fields are readonly, so the deserializing constructor must set them itself from the
		/// stored values.
		/// </summary>
		private readonly ServiceException serviceException;
		private readonly int cmisCode;

		/// <summary>
		///     Initializes a new instance of the <see cref="CmisException" /> class.
		/// </summary>
		/// <param name="codeNumber"> The CMIS code number. </param>
		/// <param name="serviceException"> Type of CMIS exception. </param>
		/// <param name="message"> Exception message. </param>
		protected CmisException(int codeNumber, ServiceException serviceException, string message) : this(message, serviceException, codeNumber)
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="CmisException" /> class.
		/// </summary>
		/// <param name="message"> The message that describes the error. </param>
		/// <param name="serviceException"> Type of CMIS exception. </param>
		/// <param name="codeNumber"> The CMIS code number. </param>
		protected CmisException(string message, ServiceException serviceException, int codeNumber)
			: base(message)
		{
			// Both protected constructors end here; the other overload only reorders its
			// arguments.
			this.cmisCode = codeNumber;
			this.serviceException = serviceException;
		}

		#region Serialization

		/// <summary>
		///     Initializes a new instance of the <see cref="CmisException" /> class.
		/// </summary>
		/// <param name="info"> The serialization information. </param>
		/// <param name="context"> The serialization context. </param>
		protected CmisException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// These keys must match the ones written in GetObjectData, or reading them back throws
			// during deserialization.
			this.cmisCode = info.GetInt32("FaultCode");
			this.serviceException = (ServiceException)info.GetValue("FaultType", typeof(ServiceException));
		}
		#endregion

		/// <summary>
		///     Gets CMIS specific error code associated with this exception.
		/// </summary>
		/// <value>CMIS error code.</value>
		public virtual int CmisCode => this.cmisCode;

		/// <summary>
		///     Gets the type of the service fault.
		/// </summary>
		/// <value>Type of CMIS exception.</value>
		public virtual ServiceException CmisFaultType => this.serviceException;

		/// <inheritdoc />
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Writes its own fields before the base adds the standard exception data; the
			// serialization constructor reads both back under the same keys.
			info.AddValue("FaultCode", this.cmisCode);
			info.AddValue("FaultType", this.serviceException);
			base.GetObjectData(info, context);
		}
	}
}
