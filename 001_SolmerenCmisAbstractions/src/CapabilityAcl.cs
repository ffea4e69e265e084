/*
 * The levels of ACL support a repository reports: none, discover only, or manage.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum CapabilityAcl
    {
        None,
        Discover,
        Manage
    }
}
