using System.ComponentModel;
using Solmeren.IdentityModel.Http;

namespace Solmeren.IdentityModel.Web
{
    /// <summary>
    /// Provides data for the RequestProcessing event.
    /// </summary>
    public class RequestProcessingEventArgs : CancelEventArgs
    { 
        /// <summary>
        /// Constructs a new instance of RequestProcessingEventArgs for the specified message.
        /// </summary>
        /// <param name="message">The message that is being processed.</param>
        public RequestProcessingEventArgs(IHttpProtocolMessage message)
        {
            // The message is stored as given, so a null message is accepted and handlers should
            // expect it.
            this.Message = message;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public IHttpProtocolMessage Message { get; private set; }
    }
}
