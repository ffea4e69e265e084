/*
 * Three supported-permission values, Basic, Repository and Both, implicitly numbered 0 to 2.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum SupportedPermissions
    {
        Basic,
        Repository,
        Both
    }
}
