/*
 * Describes the replacement of an object's content stream. The object and the stream are required
 * and stay fixed after construction, while the overwrite flag and change token are settable
 * options.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class SetContentStreamRequest : RequestMessageExtension
	{
		/// <summary>
		/// Private setters keep the target and the content fixed once the request is built.
		/// </summary>
		public ObjectId ObjectId { get; private set; }
		public bool? OverwriteFlag { get; set; }
		public string ChangeToken { get; set; }
		public IContentStream ContentStream { get; private set; }

		public SetContentStreamRequest(RepositoryId repositoryId, ObjectId objectId, IContentStream contentStream, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
			this.ContentStream = contentStream ?? throw new System.ArgumentNullException(nameof(contentStream));
		}

		/// <summary>
		/// Chains to the shorter constructor, so both null checks run before the options are
		/// stored. Here the stream argument comes after the change token, unlike in the shorter
		/// form.
		/// </summary>
		public SetContentStreamRequest(RepositoryId repositoryId, ObjectId objectId, bool? overwriteFlag, string changeToken, IContentStream contentStream, IDictionary<string, object> extension = null)
			: this(repositoryId, objectId, contentStream, extension)
		{
			this.OverwriteFlag = overwriteFlag;
			this.ChangeToken = changeToken;
		}
	}
}
