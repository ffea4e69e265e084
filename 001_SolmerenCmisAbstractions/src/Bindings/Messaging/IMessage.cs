/*
 * Empty marker interface that the request and response message types share.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    public interface IMessage
    {
    }
}
