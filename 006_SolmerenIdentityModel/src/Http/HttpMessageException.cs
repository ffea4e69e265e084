using System;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Exception for http requests messages.
    /// </summary>
    [Serializable]
    public class HttpMessageException
        : System.Web.HttpException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpMessageException"/> class.
        /// </summary>
        public HttpMessageException()
            : this("Http Message Exception")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpMessageException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public HttpMessageException(string message)
            : base(400, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpMessageException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner exception.</param>
        public HttpMessageException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpMessageException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> with info
        /// serialization data.
        ///  </param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/>
        /// used for the serialization
        /// operation.</param>
        protected HttpMessageException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
