using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// <see cref="IPropertyDefinition"/>, <see cref="IDefaultValue{T}"/> and <see cref="PropertyChoice{T}"/> of a CmisTypeDocument "Html".
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyHtml ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public class PropertyHtmlDefinition : PropertyDefinitionBase<string>, IPropertyHtmlDefinition
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <inheritdoc />
		public PropertyHtmlDefinition()
		{
			// No source definition is copied, so Id, the names and the flags keep their defaults.
			PropertyType = PropertyType.Html;
		}

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyHtmlDefinition(IEnumerable<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyHtmlDefinition(IPropertyDefinition definition, IEnumerable<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: base(definition, defaultValue, choice)
		{
			// Overrides the PropertyType the base copied from definition, so the result is always
			// Html. The two-argument constructor arrives here with a null definition.
			PropertyType = PropertyType.Html;
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyHtmlDefinition(IPropertyDefinition definition, IDefaultValue<string> defaultValue, IEnumerable<IPropertyChoice<string>> choice)
			: base(definition, defaultValue, choice)
		{
			// defaultValue must not be null, because the base reads its Extensions after copying
			// its values.
			PropertyType = PropertyType.Html;
		}
	}
}
