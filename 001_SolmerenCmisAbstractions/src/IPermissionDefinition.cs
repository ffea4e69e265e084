/*
 * A permission id with its human-readable description.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPermissionDefinition : IExtensionData
    {
        string Id { get; }
        string Description { get; }
    }
}
