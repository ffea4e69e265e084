/*
 * Makes a Property<decimal> a CMIS Decimal property. The short constructor forwards a null
 * extension dictionary, and the full one hands everything to the base Property<T> constructor.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// <see cref="IProperty"/> Type Decimal.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyDecimal ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyDecimal : Property<decimal>
	{
		/// <inheritdoc />
		public PropertyDecimal (IPropertyDefinition propertyDefinition, IEnumerable<decimal> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <inheritdoc />
		public PropertyDecimal (IPropertyDefinition propertyDefinition, IEnumerable<decimal> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// The Decimal type is set only after the base constructor has stored the definition,
			// values and extensions.
			PropertyType = PropertyType.Decimal;
		}
	}
}
