/*
 * Four versioning states, None through Major, implicitly numbered 0 to 3.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum VersioningState
    {
        None,
        CheckedOut,
        Minor,
        Major
    }
}
