/*
 * Root of the request messages; it holds the repository id.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class RequestMessageBase : IRequestMessage
	{
		/// <inheritdoc/>
		public RepositoryId RepositoryId { get; private set; }

		/// <inheritdoc/>
		protected RequestMessageBase()
		{
		}

		/// <inheritdoc/>
		protected RequestMessageBase(RepositoryId repositoryId)
		{
			// Only this class sets the id. A null id throws here, while the parameterless
			// constructor leaves the id null.
			this.RepositoryId = repositoryId ?? throw new System.ArgumentNullException(nameof(repositoryId));
		}
	}
}
