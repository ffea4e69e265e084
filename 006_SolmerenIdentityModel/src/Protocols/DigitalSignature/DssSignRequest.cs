/*
 * Sign request whose constructor stores the given input documents in the inherited settable
 * property, without checking them for null.
 */
namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssSignRequest : DssRequestBase     
    {
        public DssSignRequest(DssInputDocuments inputDocuments)
        {
            this.InputDocuments = inputDocuments;
        }
    }
}
