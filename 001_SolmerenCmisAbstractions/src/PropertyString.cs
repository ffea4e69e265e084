/*
 * A Property<string> marked as a CMIS String property. The two-argument constructor chains to the
 * three-argument one with a null extension dictionary.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// String cmis property.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyString ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyString : Property<string>
	{
		/// <inheritdoc />
		public PropertyString (IPropertyDefinition propertyDefinition, IEnumerable<string> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <inheritdoc />
		public PropertyString (IPropertyDefinition propertyDefinition, IEnumerable<string> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// Only this value separates it from the Html, Id and Uri properties, which store the
			// same string values.
			PropertyType = PropertyType.String;
		}
	}
}
