/*
 * Holds Major and Minor URIs; Major has a private setter, so only this class can assign it.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssResult
    {
        public Uri Major { get; private set; }
        public Uri Minor { get; set; }
    }
}
