/*
 * A principal in an ACE, identified by its principal id string.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IPrincipal : IExtensionData
    {
        string PrincipalId { get; }
    }
}
