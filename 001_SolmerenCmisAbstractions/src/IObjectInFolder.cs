/*
 * An object listed in a folder, together with its path segment there.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectInFolder : IExtensionData
    {
        IObjectInfo Object { get; }
        string PathSegment { get; }
    }
}
