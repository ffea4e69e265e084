/*
 * How much detail a repository's change log reports for each change.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CapabilityChanges
    {
        None,
        ObjectIdsOnly,
        Properties,
        All
    }
}
