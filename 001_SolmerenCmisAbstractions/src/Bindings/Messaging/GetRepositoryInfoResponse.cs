/*
 * Returns repository info as a RepositoryInfo, either empty or built by the base from another
 * IRepositoryInfo.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetRepositoryInfoResponse : RepositoryInfo, IResponseMessage
	{
		public GetRepositoryInfoResponse()
		{
		}

		public GetRepositoryInfoResponse(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
		}

	}
}
