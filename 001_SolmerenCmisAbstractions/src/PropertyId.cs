/*
 * A Property<string> marked as a CMIS Id property. Both constructors end in the base Property<T>
 * constructor, which requires a non-null definition.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Id cmis property.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyId ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyId : Property<string>
	{
		/// <inheritdoc />
		public PropertyId (IPropertyDefinition propertyDefinition, IEnumerable<string> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <summary>
		/// The full constructor keeps the given extension dictionary contents; the short overload
		/// passes null here.
		/// </summary>
		public PropertyId (IPropertyDefinition propertyDefinition, IEnumerable<string> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			PropertyType = PropertyType.Id;
		}
	}
}
