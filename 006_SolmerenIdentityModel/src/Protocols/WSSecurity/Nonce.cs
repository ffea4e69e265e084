namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// A WS-Security nonce: random bytes, or bytes read from a message.
    /// </summary>
    public class Nonce
    {
        readonly byte[] value;

        /// <summary>
        /// Creates a nonce of <paramref name="length"/> random bytes.
        /// </summary>
        public Nonce(int length)
        {
            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            this.value = new byte[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(this.value);
            }
        }

        /// <summary>
        /// Creates a nonce that holds the given bytes.
        /// </summary>
        public Nonce(byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.value = (byte[])value.Clone();
        }

        /// <summary>
        /// Gets a copy of the nonce bytes.
        /// </summary>
        public byte[] GetValueBytes()
        {
            return (byte[])this.value.Clone();
        }
    }
}
