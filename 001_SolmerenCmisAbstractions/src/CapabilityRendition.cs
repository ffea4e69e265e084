/*
 * Whether a repository exposes renditions for reading.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CapabilityRendition
    {
        None,
        Read
    }
}
