/*
 * Whether, and how, a repository supports ordering of listed results.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CapabilityOrderBy
    {
        None,
        Common,
        Custom
    }
}
