/*
 * Anything that exposes an object id as a string.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectId
    {
        string Id { get; }
    }
}
