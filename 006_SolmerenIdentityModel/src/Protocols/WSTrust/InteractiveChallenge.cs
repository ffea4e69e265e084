namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.Collections.ObjectModel;

	/// <summary>
	/// Represents the ws-trust 1.4 InteractiveChallenge element (title, choice challenges and
	/// context data).
	/// </summary>
	public class InteractiveChallenge
	{
		private readonly Collection<ChoiseChallenge> choiseChallenge = new Collection<ChoiseChallenge>();
		private readonly Collection<ContextData> contextData = new Collection<ContextData>();

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets the choice challenges.
		/// </summary>
		public Collection<ChoiseChallenge> ChoiseChallenge
		{
			get { return this.choiseChallenge; }
		}

		/// <summary>
		/// Gets the context data.
		/// </summary>
		public Collection<ContextData> ContextData
		{
			get { return this.contextData; }
		}
	}
}
