/*
 * Holds a byte payload that is fixed at construction, with a MIME type that callers may set at any
 * time.
 */
namespace Solmeren.IdentityModel.Protocols.DigitalSignature
{
    class DssBase64Data
    {
        #region Ctor
        public DssBase64Data(byte[] value)
        {
            this.Value = value;
        }
       #endregion
        public  string MimeType { get; set; }
        public byte[] Value { get; private set; }
    }
}
