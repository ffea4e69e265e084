namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.Collections.ObjectModel;

	/// <summary>
	/// Represents the ws-trust 1.4 InteractiveChallengeResponse element.
	/// </summary>
	public class InteractiveChallengeResponse
	{
		private readonly Collection<ChoiseChallengeResponse> choiseChallengeResponse = new Collection<ChoiseChallengeResponse>();
		private readonly Collection<ContextData> contextData = new Collection<ContextData>();

		/// <summary>
		/// Gets the choice challenge responses.
		/// </summary>
		public Collection<ChoiseChallengeResponse> ChoiseChallengeResponse
		{
			get { return this.choiseChallengeResponse; }
		}

		/// <summary>
		/// Gets the context data echoed back from the challenge.
		/// </summary>
		public Collection<ContextData> ContextData
		{
			get { return this.contextData; }
		}
	}
}
