/*
 * The result of an update: the object's id, its change token, and a new id that may differ from
 * the original.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectIdChangeToken : IExtensionData
    {
        IObjectId Id { get; }
        string ChangeToken { get; }
        IObjectId NewId { get; }
    }
}
