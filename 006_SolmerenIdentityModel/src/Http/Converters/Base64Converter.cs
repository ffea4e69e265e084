/*
 * Turns base64 text into a byte array and a byte array into base64 text, leaving other destination
 * types to the base converter.
 */
namespace Solmeren.IdentityModel.Http.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Converts a byte array to and from base64.
    /// </summary>
    public class Base64Converter : HttpConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return null;
            }

            // Throws FormatException when the text is not valid base64; an empty string gives an
            // empty array.
            return Convert.FromBase64String(text);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                this.ValidateType(value, typeof(byte[]));
                byte[] bytes = value as byte[];
                // A null value gives null rather than text.
                return bytes == null ? null : Convert.ToBase64String(bytes);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
