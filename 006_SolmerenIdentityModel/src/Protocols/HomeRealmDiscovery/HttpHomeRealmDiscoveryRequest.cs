/*
 * Declares the home realm discovery request as message parts read from HTTP fields, with a
 * converter that turns the version field into a Version.
 */
namespace Solmeren.IdentityModel.Protocols.HomeRealmDiscovery
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Http.Converters;

    /// <summary>
    /// Home realm discovery request: callback (JSONP), version, protocol, realm, ry (reply to),
    /// cx (context).
    /// </summary>
    public class HttpHomeRealmDiscoveryRequest : HttpMessageBase
    {
        /// <summary>
        /// This (Uri, HttpDeliveryMethods) constructor is the one MessageDescription looks up to
        /// create an empty request before it fills the parts.
        /// </summary>
        internal HttpHomeRealmDiscoveryRequest(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
        }

        [MessagePart("callback")]
        public string Callback { get; set; }

        [TypeConverter(typeof(VersionConverter))]
        [MessagePart("version")]
        public Version Version { get; set; }

        /// <summary>
        /// Protocol and realm are both required, so a request missing either one, or giving either
        /// one empty, is not read as this message.
        /// </summary>
        [MessagePart("protocol", IsRequired = true)]
        public string Protocol { get; set; }

        /// <summary>
        /// With no converter attribute here, the default converter for Uri is used.
        /// </summary>
        [MessagePart("realm", IsRequired = true)]
        public Uri Realm { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("ry")]
        public Uri ReplyTo { get; set; }

        [MessagePart("cx")]
        public string Context { get; set; }

        /// <summary>
        /// Converts the "version" part ("1.0", "0.8").
        /// </summary>
        internal class VersionConverter : HttpConverterBase
        {
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string s = value as string;
                Version version;
                // Empty or unparsable text gives null instead of an exception, so a bad version
                // leaves Version null rather than failing the read; "1.0" gives version 1.0.
                if (string.IsNullOrEmpty(s) || !Version.TryParse(s, out version))
                {
                    return null;
                }

                return version;
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    // Version.ToString writes only the components the version was given, so 1.0
                    // goes out as "1.0".
                    return value == null ? null : value.ToString();
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
