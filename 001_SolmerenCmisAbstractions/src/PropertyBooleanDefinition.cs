using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Boolean Cmis property definition.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyBoolean ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public sealed class PropertyBooleanDefinition : PropertyDefinitionBase<bool>, IPropertyBooleanDefinition
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PropertyBooleanDefinition()
		{
			// No source definition is copied here, so Id, the names and the flags keep their
			// defaults.
			PropertyType = PropertyType.Boolean;
		}

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyBooleanDefinition(IEnumerable<bool> defaultValue, IEnumerable<IPropertyChoice<bool>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyBooleanDefinition(IPropertyDefinition definition, IEnumerable<bool> defaultValue, IEnumerable<IPropertyChoice<bool>> choice)
			: base(definition, defaultValue, choice)
		{
			// Runs after the base copied definition.PropertyType, so the type always ends as
			// Boolean whatever the source declares. The two-argument constructor arrives here with
			// a null definition.
			PropertyType = PropertyType.Boolean;
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyBooleanDefinition(IPropertyDefinition definition, IDefaultValue<bool> defaultValue, IEnumerable<IPropertyChoice<bool>> choice)
			: base(definition, defaultValue, choice)
		{
			// defaultValue must not be null, because after its values are copied the base also
			// reads its Extensions.
			PropertyType = PropertyType.Boolean;
		}
	}
}
