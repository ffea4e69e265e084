/*
 * Encodes bytes as base64url text and decodes it back; the static Encode and Decode do the work,
 * and the converter methods wrap them, mapping a null or non-string input to null.
 */
namespace Solmeren.IdentityModel.Http.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Converts a byte array to and from base64url: base64 with '-' and '_' for '+' and '/' and
    /// without '=' padding.
    /// </summary>
    public class Base64UrlConverter : HttpConverterBase
    {
        public static string Encode(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Example: bytes 0xFB 0xFF give base64 "+/8=", which becomes "-_8" once the padding is
            // cut and the two symbols are swapped.
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Decodes base64url; throws <see cref="FormatException"/> on bad input.
        /// </summary>
        public static byte[] Decode(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            string base64 = data.Replace('-', '+').Replace('_', '/');
            // Restores the padding the encoder trimmed: a remainder of 2 or 3 characters needs two
            // or one '=', so "-_8" becomes "+/8="; a remainder of 1 can never come from whole
            // bytes, so it is refused.
            switch (base64.Length % 4)
            {
                case 0:
                    break;
                case 2:
                    base64 += "==";
                    break;
                case 3:
                    base64 += "=";
                    break;
                default:
                    throw new FormatException("The base64url data has an invalid length.");
            }

            // Any other bad character is left for Convert.FromBase64String to reject with a
            // FormatException.
            return Convert.FromBase64String(base64);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            return text == null ? null : Decode(text);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                this.ValidateType(value, typeof(byte[]));
                byte[] bytes = value as byte[];
                return bytes == null ? null : Encode(bytes);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
