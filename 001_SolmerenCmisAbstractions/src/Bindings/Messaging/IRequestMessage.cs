/*
 * Empty marker interface that tags a message type as a request.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    public interface IRequestMessage : IMessage
    {
    }
}
