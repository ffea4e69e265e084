using Solmeren.Cmis.Abstractions.Bindings.Exceptions;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    using System;

    /// <summary>
    /// Represents an error message. All operations of CMIS 1.0 and 1.1 Atom, SOAP, and JSON bindings MUST
    /// use the <a href="http://docs.oasis-open.org/cmis/CMIS/v1.1/cs01/cmis-spec-v1.1.html#_Toc289016570">CmisFaultType</a>
    /// to report faults. 
    /// </summary>
    public class FaultMessage : IMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FaultMessage"/> class.
        /// </summary>
        /// <param name="exception"> The exception.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the <paramref name="exception"/> parameter is <see langword="null"/>.
        /// </exception>
        public FaultMessage(CmisException exception)
        {
            // A fault always carries an exception, so readers of Exception never need to check for
            // null.
            this.Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public CmisException Exception { get; private set; }
    }
}
