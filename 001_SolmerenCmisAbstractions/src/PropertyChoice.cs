using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Class PropertyChoice.
	/// </summary>
	/// <inheritdoc />
	public class PropertyChoice<T> : IPropertyChoice<T>
	{
		private readonly ICollection<T> value = new Collection<T>();
		private readonly ICollection<IPropertyChoice<T>> choises = new Collection<IPropertyChoice<T>>();

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public ICollection<T> Value { get { return value; } set { 
				// The collection is cleared before copying. Assigning it to itself therefore
				// leaves it empty, and the old values are gone even if copying fails.
				this.value.Clear();
				this.value.AddRange(value);
			} }

		/// <summary>
		/// Gets or sets the choises.
		/// </summary>
		/// <value>The choises.</value>
		public ICollection<IPropertyChoice<T>> Choices { get { return choises; } set {
				// Same clear-then-copy rule as Value. Nested choices form a tree whose depth is
				// not limited here.
				choises.Clear();
				choises.AddRange(value);
			} }
	}
}
