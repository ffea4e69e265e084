/*
 * Parses text into an absolute Uri and writes a Uri back as text; empty or null text reads as
 * null.
 */
namespace Solmeren.IdentityModel.Http.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Converts an absolute URL between its string form and <see cref="Uri"/>.
    /// </summary>
    public class UrlConverter : HttpConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // Relative or malformed text throws UriFormatException instead of yielding a relative
            // Uri.
            return new Uri(text, UriKind.Absolute);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                this.ValidateType(value, typeof(Uri));
                Uri uri = value as Uri;
                // An absolute Uri is written in its escaped canonical form; a relative one keeps
                // the text it was built from.
                return uri == null ? null : (uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
