/*
 * Abstract base for query types; its protected constructor lets only subclasses create instances.
 */
namespace Solmeren.IdentityModel.Protocols.Saml11
{
    abstract class SamlQuery
    {
        protected SamlQuery()
        {
        }
    }
}
