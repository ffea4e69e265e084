/*
 * Which relationships to include with returned objects: none, source, target, or both.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum IncludeRelationships
    {
        None,
        Source,
        Target,
        Both
    }
}
