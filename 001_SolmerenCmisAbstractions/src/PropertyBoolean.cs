using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Boolean Cmis property
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyBoolean ( Cardinality={Cardinality} Id={Id} Value={FirstValue})")]
	public class PropertyBoolean : Property<bool>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="propertyDefinition">Property definition.</param>
		/// <param name="values">Values.</param>
		public PropertyBoolean (IPropertyDefinition propertyDefinition, IEnumerable<bool> values)
			: this(propertyDefinition, values, null)
		{
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="propertyDefinition">Property definition.</param>
		/// <param name="values">Values.</param>
		/// <param name="extension">Extension.</param>
		public PropertyBoolean (IPropertyDefinition propertyDefinition, IEnumerable<bool> values, IDictionary<string, object> extension)
			: base (propertyDefinition, values, extension)
		{
			// Runs after the base constructor. The two-argument constructor also ends here,
			// passing a null extension to the base. FirstValue cannot tell an empty list from a
			// single false.
			PropertyType = PropertyType.Boolean;
		}
	}
}
