/*
 * Types a Property<DateTime> as a CMIS DateTime property. The two-argument constructor passes a
 * null extension dictionary on to the three-argument one, which runs the base constructor first.
 */
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// DateTime Cmis property.
	/// </summary>
	/// <inheritdoc />
    [System.Diagnostics.DebuggerDisplay("PropertyDateTime ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyDateTime : Property<DateTime>
	{
		/// <inheritdoc />
		public PropertyDateTime (IPropertyDefinition propertyDefinition, IEnumerable<DateTime> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <inheritdoc />
		public PropertyDateTime (IPropertyDefinition propertyDefinition, IEnumerable<DateTime> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// The base constructor leaves PropertyType at its default enum value, so each subclass
			// sets it here.
			PropertyType = PropertyType.DateTime;
		}
	}
}
