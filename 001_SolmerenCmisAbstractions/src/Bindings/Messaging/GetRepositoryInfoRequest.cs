/*
 * Asks for one repository's info and needs only the repository id and optional extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetRepositoryInfoRequest : RequestMessageExtension
	{
		public GetRepositoryInfoRequest(RepositoryId repositoryId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
		}
	}
}
