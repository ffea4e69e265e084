using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// PropertyDecimal definition.
	/// </summary>
	/// <inheritdoc />
	[DebuggerDisplay("PropertyDecimal ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} DecimalPrecision={Precision} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public sealed class PropertyDecimalDefinition : PropertyDefinitionBase<decimal>, IPropertyDecimalDefinition
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PropertyDecimalDefinition()
		{
			// No source definition is used here. Precision keeps its enum default and both bounds
			// stay null.
			PropertyType = PropertyType.Decimal;
		}

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyDecimalDefinition(IEnumerable<decimal> defaultValue, IEnumerable<IPropertyChoice<decimal>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyDecimalDefinition(IPropertyDefinition definition, IEnumerable<decimal> defaultValue, IEnumerable<IPropertyChoice<decimal>> choice)
			: base(definition, defaultValue, choice)
		{
			// Overrides the PropertyType the base copied. Precision, MinValue and MaxValue are
			// never copied from the source definition, even when it is a
			// PropertyDecimalDefinition.
			PropertyType = PropertyType.Decimal;
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		public PropertyDecimalDefinition(IPropertyDefinition definition, IDefaultValue<decimal> defaultValue, IEnumerable<IPropertyChoice<decimal>> choice)
			: base(definition, defaultValue, choice)
		{
			// defaultValue must be non-null, since the base reads its Extensions after copying its
			// values. Null bounds mean no bound is set. The bounds are not checked against each
			// other or against the defaults.
			PropertyType = PropertyType.Decimal;
		}

		/// <summary>
		/// Gets or sets the precision.
		/// </summary>
		/// <value>The precision.</value>
		public DecimalPrecision Precision { get; set; }

		/// <summary>
		/// Gets or sets the min value.
		/// </summary>
		/// <value>The minimum value.</value>
		public decimal? MinValue { get; set; }

		/// <summary>
		/// Gets or sets the max.
		/// </summary>
		/// <value>The maximum.</value>
		public decimal? MaxValue { get; set; }
	}
}
