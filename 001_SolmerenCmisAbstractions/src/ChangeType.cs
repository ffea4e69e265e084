/*
 * The kinds of change a change event can report, including security changes.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum ChangeType
    {
        Created,
        Updated,
        Deleted,
        Security
    }
}
