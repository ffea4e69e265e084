using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Base class for conversion of class types.
    /// </summary>
    public abstract class HttpConverterBase
        : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of
        ///  the given type to the type of this converter,
        ///  using the specified context.
        /// </summary>
        /// <param name="context">An<see cref="System.ComponentModel.ITypeDescriptorContext"/>
        /// that provides a format context.</param>
        /// <param name="sourceType">A <see cref="System.Type"/>
        /// that represents the type you want to convert from.</param>
        /// <remarks>
        /// Converts from <strong>string</strong> to an
        /// instance of the concrete type.
        /// </remarks>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(
                ITypeDescriptorContext context,
                Type sourceType)
        {
            // Only strings can be converted from. A null sourceType also gives false.
            return (sourceType == typeof(string));
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type,
        /// using the specified context.
        /// </summary>
        /// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/>
        /// that provides a format context.</param>
        /// <param name="destinationType">A <see cref="System.Type"/>
        /// that represents the type you want to convert to.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        /// <remarks>
        /// Implements the base behavior for the overriding classes and
        /// verifies the contracts.
        /// </remarks>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // The default TypeConverter answers true only for string, so derived converters
            // convert only to string unless they override this.
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Verifies that the given object is null or of the expected type.
        /// </summary>
        /// <param name="value">The <see cref="System.Object"/> to verify.</param>
        /// <param name="expected">The expected <see cref="System.Type"/>.</param>
        /// <preconditions>
        /// <precondition>value == null || (value != null &amp;&amp;
        /// value.GetType() == expected)</precondition>
        /// </preconditions>
        [Pure]
        internal void ValidateType(object value, Type expected)
        {
            // A null value always passes. Otherwise the runtime type must equal expected exactly,
            // so a derived type fails. Example: with expected typeof(Uri), a Uri passes but an
            // instance of a class derived from Uri does not. With the Code Contracts rewriter, a
            // failure throws ArgumentException.
            Contract.Requires<ArgumentException>(
                value == null || (value != null && value.GetType() == expected));

            // The method has no effect besides the precondition check, which fits its Pure
            // marking.
            return;
        }
    }
}
