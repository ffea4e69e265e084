using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Http.Routing;
using Solmeren.IdentityModel.Service.SecurityTokenService;

namespace Solmeren.IdentityModel.Web
{
    /// <summary>
    /// Provides data for the RequestProcessing event.
    /// </summary>
    public class RequestProcessingErrorEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Constructs a new instance of RequestProcessingErrorEventArgs for the specified exception with the Cancel property of the event set to false.
        /// </summary>
        /// <param name="exception">The exception that must be provided to the event handler.</param>
        public RequestProcessingErrorEventArgs(Exception exception)
            : this(false, exception)
        {
            // The same precondition is checked again in the chained constructor, so a null
            // exception fails there even when contracts are not rewritten here.
            Contract.Requires<ArgumentNullException>(exception != null);
        }

        /// <summary>
        /// Constructs a new instance of RequestProcessingErrorEventArgs for the specified exception and specifies whether the event should be canceled.
        /// </summary>
        /// <param name="cancel">Specifies the value for the Cancel property on the event.</param>
        /// <param name="exception">The exception that must be provided to the event handler.</param>
        public RequestProcessingErrorEventArgs(bool cancel, Exception exception)
            : base(cancel)
        {
            // Every instance carries an exception; handlers may read Exception without a null
            // check.
            Contract.Requires<ArgumentNullException>(exception != null);
            // Set once here; the private setter keeps it fixed for the event's lifetime.
            this.Exception = exception;
        }

        /// <summary>
        /// Gets the exception that was thrown.
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
