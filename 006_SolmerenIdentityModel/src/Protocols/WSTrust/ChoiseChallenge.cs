namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.Contracts;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Represents the ws-trust choice challenge.
	/// </summary>
	public class ChoiseChallenge
	{
		private readonly Collection<ChoiseItem> choiseItems;

		/// <summary>
		/// Creates an instance of the <see cref="ChoiseChallenge"/> class.
		/// </summary>
		/// <param name="refId">The ref Id.</param>
		/// <param name="label">The label.</param>
		/// <param name="items">The choise items.</param>
		public ChoiseChallenge(string refId, string label, IEnumerable<ChoiseItem> items)
			: this( refId, label, items, true )
		{
		    
		}

        /// <summary>
        /// Items are copied into a private collection; the label may be null. ExactlyOne is
        /// nullable although both constructors set it, so a later null means unspecified.
        /// </summary>
        public ChoiseChallenge(string refId, string label, IEnumerable<ChoiseItem> items, bool exactlyOne)
        {
            Contract.Requires(!string.IsNullOrEmpty(refId));
            Contract.Requires(items != null);

            this.choiseItems = new Collection<ChoiseItem>();
            this.RefId = refId;
            this.Label = label;
            this.ExactlyOne = exactlyOne;
            foreach (ChoiseItem item in items)
            {
                this.choiseItems.Add(item);
            }

        }

		/// <summary>
		/// Gets the ref Id.
		/// </summary>
		public string RefId { get; private set; }

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// Gets the choise items.
		/// </summary>
		public Collection<ChoiseItem> ChoiseItems
		{
			get
			{
				return this.choiseItems;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether exactly one item must be chosen.
		/// </summary>
		public bool? ExactlyOne { get; set; }
	}
}
