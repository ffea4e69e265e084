using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// A message sent with its content as a stream: the inner message goes in a header, the
    /// stream in the body.
    /// </summary>
    public interface IStreamedMessage
    {
        IMessage InnerMessage { get; }
    }
}
