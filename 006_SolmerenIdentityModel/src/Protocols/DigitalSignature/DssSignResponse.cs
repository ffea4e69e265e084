/*
 * Sign response that adds nothing beyond the inherited request identifier and profile.
 */
namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssSignResponse : DssResponseBase
    {
    }
}
