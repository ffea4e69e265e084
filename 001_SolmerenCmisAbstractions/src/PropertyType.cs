/*
 * The eight value types that a property or property definition can have.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum PropertyType
    {
        Boolean,
        Id,
        Integer,
        DateTime,
        Decimal,
        Html,
        String,
        Uri
    }
}
