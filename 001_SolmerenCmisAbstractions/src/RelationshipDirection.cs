/*
 * Which side of a relationship an object must be on for the relationship to match.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum RelationshipDirection
    {
        Source,
        Target,
        Either
    }
}
