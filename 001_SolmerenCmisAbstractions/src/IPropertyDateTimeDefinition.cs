/*
 * Date-time property definition that adds the resolution its values keep.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPropertyDateTimeDefinition : IPropertyDefinition<System.DateTime>
    {
        DateTimeResolution DateTimeResolution { get; }
    }
}
