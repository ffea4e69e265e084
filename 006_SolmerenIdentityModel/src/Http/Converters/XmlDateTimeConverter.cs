/*
 * Reads XML Schema dateTime text as a UTC DateTime and writes a DateTime as whole-second UTC text;
 * empty or null text reads as null.
 */
namespace Solmeren.IdentityModel.Http.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// Converts a time to and from the XML Schema dateTime form in UTC, e.g. "2010-01-02T03:04:05Z".
    /// </summary>
    public class XmlDateTimeConverter : HttpConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // The result has Kind Utc; text that carries an offset is shifted to UTC.
            return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                this.ValidateType(value, typeof(DateTime));
                if (value == null)
                {
                    return null;
                }

                DateTime time = (DateTime)value;
                // Local and unspecified times are shifted to UTC first, and the format keeps no
                // fractions, so 2010-01-02 03:04:05.678 UTC becomes "2010-01-02T03:04:05Z".
                return XmlConvert.ToString(time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime(), "yyyy-MM-ddTHH:mm:ssZ");
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
