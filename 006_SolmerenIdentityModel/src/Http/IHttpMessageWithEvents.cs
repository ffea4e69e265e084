namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Provides events for the IHttpMessage to allow processing
    /// of special messages that a Binding cannot support (such as
    /// encoding/decoding.)
    /// </summary>
    internal interface IHttpMessageWithEvents : IHttpMessage
    {
        /// <summary>
        /// Event indicating the message is being received.
        /// </summary>
        void OnReceiving();

        /// <summary>
        /// Event indicating the message is being sent.
        /// </summary>
        void OnSending();
    }
}
