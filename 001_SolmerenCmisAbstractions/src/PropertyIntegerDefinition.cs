using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// <see cref="IPropertyDefinition"/>, <see cref="IDefaultValue{T}"/> and <see cref="PropertyChoice{T}"/> of CmisTypeDocument "Integer".
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyInteger ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} MinValue={MinValue} MaxValue={MaxValue} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public class PropertyIntegerDefinition : PropertyDefinitionBase<int>, IPropertyIntegerDefinition
	{
		/// <summary>
		/// Default  constructor.
		/// </summary>
		/// <inheritdoc />
		public PropertyIntegerDefinition()
		{
			// No source definition is used, so both bounds stay null and the flags keep their
			// defaults.
			PropertyType = PropertyType.Integer;
		}

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyIntegerDefinition(IEnumerable<int> defaultValue, IEnumerable<IPropertyChoice<int>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyIntegerDefinition(IPropertyDefinition definition, IEnumerable<int> defaultValue, IEnumerable<IPropertyChoice<int>> choice)
			: base(definition, defaultValue, choice)
		{
			// Overrides the PropertyType the base copied. MinValue and MaxValue are never copied
			// from the source definition, even when it is a PropertyIntegerDefinition.
			PropertyType = PropertyType.Integer;
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyIntegerDefinition(IPropertyDefinition definition, IDefaultValue<int> defaultValue, IEnumerable<IPropertyChoice<int>> choice)
			: base(definition, defaultValue, choice)
		{
			// defaultValue must not be null, because the base reads its Extensions. Null bounds
			// mean no bound is set. The bounds are not checked against each other or the defaults.
			PropertyType = PropertyType.Integer;
		}

		/// <summary>
		/// Gets or sets the min value.
		/// </summary>
		/// <value>The minimum value.</value>
		public int? MinValue { get; set; }

		/// <summary>
		/// Gets or sets the max.
		/// </summary>
		/// <value>The maximum.</value>
		public int? MaxValue { get; set; }
	}
}
