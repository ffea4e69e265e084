/*
 * Supported CMIS protocol versions; the enum has a single member.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CmisVersion
    {
        Cmis11
    }
}
