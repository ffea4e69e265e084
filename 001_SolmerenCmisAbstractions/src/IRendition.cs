namespace Solmeren.Cmis.Abstractions
{
    public interface IRendition : IExtensionData
    {
    }
}
