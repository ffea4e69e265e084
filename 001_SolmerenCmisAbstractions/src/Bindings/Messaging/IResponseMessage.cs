/*
 * Empty marker interface that tags a message type as a response.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    public interface IResponseMessage : IMessage
    {
    }
}
