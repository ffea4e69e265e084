using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// <see cref="IPropertyDefinition"/>, <see cref="IDefaultValue{T}"/> and <see cref="PropertyChoice{T}"/> of a CmisTypeDocument "Id".
	/// This property type and all of its derivatives store string values that follow these rules:
	/// 
	/// The identifier is treated as a character-based value in the fullest sense. That is, trailing blanks convey meaning, and 
	/// also leading zeros.
	/// 
	/// The string is UTF-8 encoded and is case sensitive.
	/// 
	/// Comparing two IDs is an case-sensitive comparison. This means that "001" &lt; "01" &lt; "1" &lt; "2" &lt; "11" &lt; "100" &lt; "A23B" &lt; "a23b".
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyId ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public class PropertyIdDefinition : PropertyDefinitionBase<string>, IPropertyIdDefinition
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <inheritdoc />
		public PropertyIdDefinition()
		{
			// No source definition is copied. The id rules described above are not checked
			// anywhere in this class; values are stored as given.
			PropertyType = PropertyType.Id;
		}

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyIdDefinition(IEnumerable<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyIdDefinition(IPropertyDefinition definition, IEnumerable<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: base(definition, defaultValue, choice)
		{
			// Overrides the PropertyType the base copied, so the result is always Id whatever the
			// source declares. The two-argument constructor reaches here with a null definition.
			PropertyType = PropertyType.Id;
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyIdDefinition(IPropertyDefinition definition, IDefaultValue<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: base(definition, defaultValue, choice)
		{
			// defaultValue must not be null, because the base reads its Extensions after copying
			// its values.
			PropertyType = PropertyType.Id;
		}
	}
}
