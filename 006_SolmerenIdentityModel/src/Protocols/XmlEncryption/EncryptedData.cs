/*
 * Encrypts and decrypts the payload of an xenc:EncryptedData element with a caller-supplied
 * symmetric algorithm and key. The XML reading and writing come from EncryptedType. Encrypt and
 * Decrypt both force CBC mode with ISO 10126 padding, and the cipher value is stored as the IV
 * immediately followed by the cipher text. The caller must therefore use the same key and block
 * size on both sides. Both methods change the Mode, Padding and IV of the algorithm object passed
 * in.
 */
using System;
using System.IdentityModel.Selectors;
using System.Security.Cryptography;

namespace Solmeren.IdentityModel.Protocols.XmlEncryption
{
    /// <summary>
    /// The xenc:EncryptedData element. The cipher value is the IV followed by the CBC cipher
    /// text, as XML Encryption prescribes for block ciphers.
    /// </summary>
    internal class EncryptedData : EncryptedType
    {
        public EncryptedData(SecurityTokenSerializer keyInfoSerializer)
            : base(keyInfoSerializer)
        {
        }

        protected override string ElementName
        {
            get { return EncryptedXml.XmlEncryptionElementNames.EncryptedData; }
        }

        /// <summary>
        /// Encrypts the given bytes into CipherData with a fresh IV.
        /// </summary>
        public void Encrypt(SymmetricAlgorithm algorithm, byte[] buffer, int index, int count)
        {
            if (algorithm == null)
            {
                throw new ArgumentNullException("algorithm");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // Mode and padding are set here, not taken from the caller's object, so that Decrypt
            // can rely on the same settings.
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.ISO10126;
            // A new IV per call. Reusing the IV under one key would make equal plaintext prefixes
            // give equal cipher text.
            algorithm.GenerateIV();
            byte[] iv = algorithm.IV;

            byte[] cipherText;
            using (ICryptoTransform encryptor = algorithm.CreateEncryptor())
            {
                cipherText = encryptor.TransformFinalBlock(buffer, index, count);
            }

            // Worked example: with AES, the IV is 16 bytes. A 20-byte plaintext pads to 32 bytes
            // of cipher text, giving a 48-byte cipher value.
            byte[] value = new byte[iv.Length + cipherText.Length];
            Buffer.BlockCopy(iv, 0, value, 0, iv.Length);
            Buffer.BlockCopy(cipherText, 0, value, iv.Length, cipherText.Length);
            this.CipherData.CipherValue = value;
        }

        /// <summary>
        /// Decrypts CipherData; the first block of the cipher value is the IV.
        /// </summary>
        public byte[] Decrypt(SymmetricAlgorithm algorithm)
        {
            if (algorithm == null)
            {
                throw new ArgumentNullException("algorithm");
            }

            byte[] value = this.CipherData.CipherValue;
            // BlockSize is in bits, so AES's 128 gives a 16-byte IV.
            int ivLength = algorithm.BlockSize / 8;
            // A value with only an IV and no cipher text is rejected. For AES, the value must be
            // longer than 16 bytes.
            if (value == null || value.Length <= ivLength)
            {
                throw new CryptographicException("Cipher value is too short.");
            }

            byte[] iv = new byte[ivLength];
            Buffer.BlockCopy(value, 0, iv, 0, ivLength);
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.ISO10126;
            algorithm.IV = iv;

            using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
            {
                // Decrypts everything after the IV. A wrong key or broken padding makes
                // TransformFinalBlock throw CryptographicException.
                return decryptor.TransformFinalBlock(value, ivLength, value.Length - ivLength);
            }
        }
    }
}
