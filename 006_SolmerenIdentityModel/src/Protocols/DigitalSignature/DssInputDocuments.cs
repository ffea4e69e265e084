/*
 * Wraps one document whose setter is private, so only this class can assign it.
 */
namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssInputDocuments
    {
        public DssDocument Document { get; private set; }
    }
}
