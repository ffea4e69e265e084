/*
 * When, if ever, a repository allows content streams to be updated.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CapabilityContentStreamUpdates
    {
        Anytime,
        PwcOnly,
        None
    }
}
