/*
 * A parent of an object, with the object's relative path segment inside that parent.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IObjectParent : IExtensionData
    {
        IObjectInfo Object { get; }
        string RelativePathSegment { get; }
    }
}
