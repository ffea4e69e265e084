/*
 * Carries a request identifier, a profile URI and the input documents; sign requests derive from
 * this class.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssRequestBase
    {
        public string RequestId { get; set; }
        public Uri Profile { get; set; }
        public DssInputDocuments InputDocuments { get; set; }
     }
}
