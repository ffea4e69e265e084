/*
 * A Property<string> marked as a CMIS Uri property. Values stay plain strings, and nothing checks
 * that they parse as URIs.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// URI cmis property.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyUri ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyUri : Property<string>
	{
		/// <inheritdoc />
		public PropertyUri (IPropertyDefinition propertyDefinition, IEnumerable<string> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <inheritdoc />
		public PropertyUri (IPropertyDefinition propertyDefinition, IEnumerable<string> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// PropertyType is set after the base constructor, which leaves it at its default
			// value.
			PropertyType = PropertyType.Uri;
		}
	}
}
