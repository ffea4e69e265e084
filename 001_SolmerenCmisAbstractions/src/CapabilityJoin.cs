/*
 * Which join forms a repository's query language supports.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CapabilityJoin
    {
        None,
        InnerOnly,
        InnerAndOuter
    }
}
