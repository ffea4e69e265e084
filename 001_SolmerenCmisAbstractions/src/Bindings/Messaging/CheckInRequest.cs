/*
 * Gathers the inputs of a check-in. Only the repository and the object are required and
 * null-checked. The version flag, properties, content, comment, policies and ACE additions and
 * removals are all optional.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CheckInRequest : RequestMessageBase
	{
		public ObjectId ObjectId { get; set; }
		public bool? Major { get; set; }
		public IPropertyDictionary Properties { get; set; }
		public IContentStream ContentStream { get; set; }
		public string CheckinComment { get; set; }
		public IList<string> Policies { get; set; }
		public IAcl AddAces { get; set; }
		public IAcl RemoveAces { get; set; }

		/// <summary>
		/// Leaves every optional member null.
		/// </summary>
		public CheckInRequest(RepositoryId repositoryId, ObjectId objectId)
			: base(repositoryId)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}

		/// <summary>
		/// Chains to the required-only constructor first, so the null checks run before the
		/// optional values are assigned. Each optional value is stored as given, including null.
		/// </summary>
		public CheckInRequest(RepositoryId repositoryId, ObjectId objectId, bool? major, IPropertyDictionary properties, IContentStream contentStream, string checkinComment, IList<string> policies, IAcl addAces, IAcl removeAces)
			: this(repositoryId, objectId)
		{
			this.Major = major;
			this.Properties = properties;
			this.ContentStream = contentStream;
			this.CheckinComment = checkinComment;
			this.Policies = policies;
			this.AddAces = addAces;
			this.RemoveAces = removeAces;
		}
	}
}
