namespace Solmeren.Cmis.Abstractions.Bindings.Services
{
    /// <summary>
    /// Marks the service interfaces that a binding hands out through GetService.
    /// </summary>
    public interface IService
    {
    }
}
