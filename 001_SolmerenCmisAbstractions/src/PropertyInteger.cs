/*
 * A Property<int> marked as a CMIS Integer property. Values are held as int, and the short
 * constructor passes a null extension dictionary to the full one.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Integer cmis property.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyInteger ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyInteger : Property<int>
	{
		/// <inheritdoc />
		public PropertyInteger (IPropertyDefinition propertyDefinition, IEnumerable<int> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <inheritdoc />
		public PropertyInteger (IPropertyDefinition propertyDefinition, IEnumerable<int> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// The type is assigned after the base constructor, which does not set PropertyType
			// itself.
			PropertyType = PropertyType.Integer;
		}
	}
}
