namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.Contracts;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Represents the ws-trust choice challenge response.
	/// </summary>
	public class ChoiseChallengeResponse
	{
		/// <summary>
		/// Created once and never reassigned; callers change selections through the returned
		/// collection.
		/// </summary>
		private readonly Collection<string> choiseSelected;

		/// <summary>
		/// Creates an instance of the <see cref="ChoiseChallengeResponse"/> class.
		/// </summary>
		/// <param name="refId">The ref Id.</param>
		/// <param name="items">The choise items.</param>
		public ChoiseChallengeResponse(string refId, IEnumerable<string> items)
		{
			// Items are copied, so later changes to the source sequence do not affect this
			// response. Duplicates and null entries are kept as given.
			Contract.Requires(!string.IsNullOrEmpty(refId));
			Contract.Requires(items != null);

			this.choiseSelected = new Collection<string>();
			this.RefId = refId;
			foreach (string item in items)
			{
				this.choiseSelected.Add(item);
			}
		}

		/// <summary>
		/// Gets the ref Id.
		/// </summary>
		public string RefId { get; private set; }

		/// <summary>
		/// Gets the choise selected.
		/// </summary>
		public Collection<string> ChoiseSelected
		{
			get
			{
				return this.choiseSelected;
			}
		}
	}
}
