/*
 * Turns a Property<string> into a CMIS Html property. The short constructor forwards a null
 * extension dictionary to the full one, which sets the type after the base constructor.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// HTML cmis property.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyHtml ( Cardinality={Cardinality} Id={Id} Value={FirstValue} )")]
	public class PropertyHtml : Property<string>
	{
		/// <inheritdoc />
		public PropertyHtml (IPropertyDefinition propertyDefinition, IEnumerable<string> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <inheritdoc />
		public PropertyHtml (IPropertyDefinition propertyDefinition, IEnumerable<string> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// Only this assignment distinguishes it from the other Property<string> subclasses
			// (Id, String, Uri), since they all hold plain strings.
			PropertyType = PropertyType.Html;
		}
	}
}
