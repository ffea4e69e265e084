using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyString ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} MaxLength={MaxLength} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count} )")]
	public class PropertyStringDefinition : PropertyDefinitionBase<string>, IPropertyStringDefinition
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PropertyStringDefinition()
		{
			// No source definition is used, so MaxLength stays null, meaning no length limit is
			// set.
			PropertyType = PropertyType.String;
		}

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyStringDefinition(IEnumerable<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyStringDefinition(IPropertyDefinition definition, IEnumerable<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: base(definition, defaultValue, choice)
		{
			// Overrides the PropertyType the base copied. MaxLength is never copied from the
			// source definition, even when it is a PropertyStringDefinition.
			PropertyType = PropertyType.String;
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyStringDefinition(IPropertyDefinition definition, IDefaultValue<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: base(definition, defaultValue, choice)
		{
			// defaultValue must not be null, because the base reads its Extensions. MaxLength is
			// not checked against the default values.
			PropertyType = PropertyType.String;
		}

		/// <summary>
		/// Gets or sets the length of the max.
		/// </summary>
		/// <value>The length of the max.</value>
		public long? MaxLength { get; set; }
	}
}
