/*
 * Parses decimal seconds into a UTC DateTime and writes a DateTime back as its seconds since 1970,
 * both through the epoch extension methods.
 */
namespace Solmeren.IdentityModel.Http.Converters
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Solmeren.IdentityModel.Extensions;

    /// <summary>
    /// Converts a time to and from whole seconds since 1970-01-01 UTC.
    /// </summary>
    public class EpochTimeConverter : HttpConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // NumberStyles.None admits only digits, so a sign or whitespace throws
            // FormatException; for example "60" gives 1970-01-01 00:01:00 UTC.
            return ulong.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture).ToDateTimeFromEpoch();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                this.ValidateType(value, typeof(DateTime));
                // Writing drops fractional seconds and turns any time before 1970 into 0.
                return value == null ? null : ((DateTime)value).ToEpochTime().ToString(CultureInfo.InvariantCulture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
