namespace Solmeren.IdentityModel.Configuration
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Globalization;

    /// <summary>
    /// A <see cref="VersionTypeConverter"/> is a custom <see cref="ConfigurationConverterBase"/> used with the <see cref="ConfigurationProperty.Converter"/> property.
    /// </summary>
    /// <remarks>This class maps a typed value to and from a string value suitable for <see cref="ConfigurationSection"/>
    /// and <see cref="ConfigurationElement"/> processing.</remarks>
    public class VersionTypeConverter : ConfigurationConverterBase
    {
        private Version ConvertFromStringToVersion(ITypeDescriptorContext context, CultureInfo culture, string value)
        {
            return new Version(value);
        }

        private string ConvertToVersionFromString(ITypeDescriptorContext context, CultureInfo culture, Version value, Type type)
        {
            Contract.Requires(value != null);
            return value.ToString();
        }

        /// <summary>
        /// Converts the value from a <see cref="string"/> to a <see cref="Version"/>.
        /// </summary>
        /// <param name="context">A dependency injection <see cref="ITypeDescriptorContext"/>.</param>
        /// <param name="culture">Information about the cultural environment and culture info.</param>
        /// <param name="value">The value that will be converted.</param>
        /// <returns>The <see cref="Version"/> parsed from the string.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return this.ConvertFromStringToVersion(context, culture, (string)value);
        }

        /// <summary>
        /// Converts the value from a <see cref="Version"/> to a <see cref="string"/>.
        /// </summary>
        /// <param name="context">A dependency injection <see cref="ITypeDescriptorContext"/>.</param>
        /// <param name="culture">Information about the cultural environment and culture info.</param>
        /// <param name="value">The value that will be converted.</param>
        /// <param name="type">Type that typed value is being converted to.</param>
        /// <returns>A <see cref="string"/> representing the typed value of <see cref="Version"/>.</returns>
        [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
        {
            return this.ConvertToVersionFromString(context, culture, (Version)value, type);
        }
    }
}
