using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Provides informations about a Cmis property with type <typeparamref name="T"/>.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyDefinition ( Id={Id} PropertyType={PropertyType} Cardinality={Cardinality} DefaultValue={FirstDefaultValue} Choice.Count={Choices.Count} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public class PropertyDefinitionBase<T> : PropertyDefinitionBase, IPropertyDefinition<T>
	{
		/// <summary>
		/// Filled only by the constructors and never replaced, so DefaultValue always returns this
		/// same instance. Callers change the defaults through it.
		/// </summary>
		private readonly DefaultValue<T> defaultValue = new DefaultValue<T>(null);
		/// <summary>
		/// There is no setter, so choices are added to this live collection, and duplicates are
		/// kept.
		/// </summary>
		private readonly ICollection<IPropertyChoice<T>> choices = new Collection<IPropertyChoice<T>>();

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected PropertyDefinitionBase() : base()
		{ }

		/// <summary>
		/// Initialize a property with optional default value and choices.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choices"></param>
		protected PropertyDefinitionBase(IPropertyDefinition definition, IEnumerable<T> defaultValue, IEnumerable<IPropertyChoice<T>> choices)
			: base(definition)
		{
			// Both typed constructors end here. The IDefaultValue overload casts its argument to
			// IEnumerable<T> so the chained call binds here and not to itself, then copies that
			// default value's Extensions. With a null definition, only these two lists are set.
			this.defaultValue.AddRange(defaultValue);
			this.choices.AddRange(choices);
		}

		/// <summary>
		/// Initialize a property with optional default value <see cref="IDefaultValue{T}"/> and <see cref="IPropertyDefinition"/>s.
		/// Creates a copy of optional property definition <paramref name="definition"/>.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="defaultValue"></param>
		/// <param name="choices"></param>
		protected PropertyDefinitionBase(IPropertyDefinition definition, IDefaultValue<T> defaultValue, IEnumerable<IPropertyChoice<T>> choices)
			: this(definition, (IEnumerable<T>)defaultValue, choices)
		{
			// optional default value
			this.defaultValue.Extensions = defaultValue.Extensions;
		}

		/// <summary>
		/// Gets the default value.
		/// </summary>
		/// <value>The default value.</value>
		public IDefaultValue<T> DefaultValue { get { return this.defaultValue; } }

		/// <summary>
		/// Gets the choices.
		/// </summary>
		/// <value>The choices.</value>
		public ICollection<IPropertyChoice<T>> Choices { get { return this.choices; } }
	}
}
