/*
 * Whether a property definition holds a single value or many values.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum Cardinality
    {
        Single,
        Multi
    }
}
