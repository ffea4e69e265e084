namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System;

	/// <summary>
	/// Names of ws-trust 1.4 (http://docs.oasis-open.org/ws-sx/ws-trust/200802).
	/// </summary>
	public static class WSTrust14Constants
	{
		public const string NamespaceURI = "http://docs.oasis-open.org/ws-sx/ws-trust/200802";
		public const string Prefix = "wst14";

		/// <summary>
		/// RefId values of the context data this issuer adds to its interactive challenges.
		/// </summary>
		public static class ContextDataReferences
		{
			/// <summary>
			/// Context data holding the session token of the challenged sign-in.
			/// </summary>
			public static readonly Uri Session = new Uri("urn:solmeren:wstrust14:contextdata:session");

			/// <summary>
			/// Context data holding the encoded original request.
			/// </summary>
			public static readonly Uri Context = new Uri("urn:solmeren:wstrust14:contextdata:context");
		}

		internal static class ElementNames
		{
			public const string InteractiveChallenge = "InteractiveChallenge";
			public const string InteractiveChallengeResponse = "InteractiveChallengeResponse";
			public const string Title = "Title";
			public const string ChoiceChallenge = "ChoiceChallenge";
			public const string Choice = "Choice";
			public const string ChoiceChallengeResponse = "ChoiceChallengeResponse";
			public const string ChoiceSelected = "ChoiceSelected";
			public const string ContextData = "ContextData";
		}

		internal static class AttributeNames
		{
			public const string RefId = "RefId";
			public const string Label = "Label";
			public const string ExactlyOne = "ExactlyOne";
		}
	}
}
