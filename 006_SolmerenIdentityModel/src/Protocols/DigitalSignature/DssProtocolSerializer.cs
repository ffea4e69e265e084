/*
 * Declares a class with no members, so it neither reads nor writes anything.
 */
namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssProtocolSerializer
    {
    }
}
