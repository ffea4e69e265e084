/*
 * Carries a request identifier and a profile URI; sign responses derive from this class.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssResponseBase
    {
        public string RequestId { get; set; }
        public Uri Profile { get; set; }
    }
}
