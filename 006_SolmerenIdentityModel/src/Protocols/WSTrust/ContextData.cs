namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System.Diagnostics.Contracts;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Represents the WS-Fed ContextData element.
	/// </summary>
	public class ContextData
	{
		/// <summary>
		/// Creates an instance of the <see cref="ContextData"/> class.
		/// </summary>
		/// <param name="refId">The ref.</param>
		/// <param name="content">The content.</param>
		public ContextData(string refId, ContextDataContent content)
		{
			// Content may be null; only the reference id is required.
			Contract.Requires(!string.IsNullOrEmpty(refId));

			this.RefId = refId;
			this.Content = content;
		}

		/// <summary>
		/// Gets the ref Id.
		/// </summary>
		public string RefId { get; private set; }
		/// <summary>
		/// Gets the content.
		/// </summary>
		public ContextDataContent Content { get; private set; }
	}
}
