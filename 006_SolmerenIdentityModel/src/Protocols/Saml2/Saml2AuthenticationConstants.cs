/*
 * Two internal enums whose members are numbered from zero in declaration order; for example,
 * Better is 3.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    internal enum Saml2AuthenticationContextComparisonType
    {
        Exact,
        Minimum,
        Maximum,
        Better,
    }

    internal enum Saml2AuthenticationContextReferenceType
    {
        Class,
        Declaration
    }
}
