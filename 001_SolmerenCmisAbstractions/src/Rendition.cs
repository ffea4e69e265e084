using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Rendition of a document, as returned by getRenditions.
	/// </summary>
	public class Rendition : IRendition
	{
		private IDictionary<string, object> extension = new Dictionary<string, object> ();

		/// <summary>
		/// Stream id, MIME type and kind are required; title, height, width and the rendition
		/// document id may be null.
		/// </summary>
		public Rendition(string streamId, string mimeType, long length, string kind)
		{
			StreamId = streamId ?? throw new ArgumentNullException (nameof (streamId));
			MimeType = mimeType ?? throw new ArgumentNullException (nameof (mimeType));
			Length = length;
			Kind = kind ?? throw new ArgumentNullException (nameof (kind));
		}

		public IDictionary<string, object> Extensions {
			get { return extension; }
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}

		public string StreamId { get; set; }
		public string MimeType { get; set; }
		public long Length { get; set; }
		public string Kind { get; set; }
		public string Title { get; set; }
		public long? Height { get; set; }
		public long? Width { get; set; }
		public string RenditionDocumentId { get; set; }
	}
}
