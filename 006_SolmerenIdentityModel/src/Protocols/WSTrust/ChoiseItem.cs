namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.Diagnostics.Contracts;

	/// <summary>
	/// Represents one choice of a ws-trust choice challenge.
	/// </summary>
	public class ChoiseItem
	{
		/// <summary>
		/// Creates an instance of the <see cref="ChoiseItem"/> class.
		/// </summary>
		/// <param name="refId">The ref Id.</param>
		/// <param name="label">The label, may be null.</param>
		public ChoiseItem(string refId, string label)
		{
			Contract.Requires(!string.IsNullOrEmpty(refId));

			this.RefId = refId;
			this.Label = label;
		}

		/// <summary>
		/// Gets the ref Id.
		/// </summary>
		public string RefId { get; private set; }

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		public string Label { get; set; }
	}
}
