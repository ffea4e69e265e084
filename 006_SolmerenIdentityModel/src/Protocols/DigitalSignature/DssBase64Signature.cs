/*
 * Holds signature bytes that are fixed at construction, plus a Type URI that callers may set or
 * replace later.
 */
using System;

namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssBase64Signature
    {
        public System.Uri Type { get;  set; }
        public DssBase64Signature(byte[] value)
        {
            this.Value = value;
        }
        public byte[] Value { get; private set; }
    }
}
