using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Solmeren.Cmis.Abstractions
{
    /// <inheritdoc />
    [DebuggerDisplay("PropertyDateTime ( Cardinality={Cardinality} Id={Id} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} DateTimeResolution={DateTimeResolution} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
    public sealed class PropertyDateTimeDefinition : PropertyDefinitionBase<DateTime>, IPropertyDateTimeDefinition
    {
        /// <summary>
		/// Default constructor.
		/// </summary>
		/// <inheritdoc />
        public PropertyDateTimeDefinition()
        {
            // Nothing is copied here, so every definition field keeps its default.
            PropertyType = PropertyType.DateTime;
        }

		/// <summary>
		/// Initialize a property with <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyDateTimeDefinition(IEnumerable<DateTime> defaultValue, IEnumerable<IPropertyChoice<DateTime>> choice)
			: this(null, defaultValue, choice)
		{ }

		/// <summary>
		/// Initialize a property with  <see cref="IPropertyDefinition"/>
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choice"></param>
		/// <inheritdoc />
		public PropertyDateTimeDefinition(IPropertyDefinition definition, IEnumerable<DateTime> defaultValue, IEnumerable<IPropertyChoice<DateTime>> choice)
			: base(definition, defaultValue, choice)
		{
			// Overrides the PropertyType the base copied from definition. DateTimeResolution is
			// never copied from a source definition, even from another PropertyDateTimeDefinition,
			// so set it after construction.
			PropertyType = PropertyType.DateTime;
		}

        /// <summary>
        /// Gets or sets the date time resolution.
        /// </summary>
        /// <value>The date time resolution.</value>
        public DateTimeResolution DateTimeResolution { get; set; }

    }
}
