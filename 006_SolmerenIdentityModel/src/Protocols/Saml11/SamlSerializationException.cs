using System;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
	/// <summary>
	/// The exception that is thrown when a fatal error occurs during SAML serialization.
	/// </summary>
	[Serializable]
	class SamlSerializationException : Exception
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SamlSerializationException class.
		/// </summary>
		public SamlSerializationException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SamlSerializationException class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SamlSerializationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SamlSerializationException class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="inner">The exception that is the cause of the current exception.</param>
		public SamlSerializationException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Needed so the exception can be deserialized after crossing an application domain or
		/// remoting boundary; without it a serialized instance cannot be rebuilt.
		/// </summary>
		protected SamlSerializationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		#endregion Constructors
	}
}
