using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Net.Mime;

namespace Solmeren.Cmis.Abstractions {
    /// <summary>
    /// Owns its stream, which Dispose closes. Length is never checked against the stream's real
    /// length.
    /// </summary>
    public class ContentStream : IContentStream {

        private bool isDisposed = false;
        private IDictionary<string, object> extension = new Dictionary<string, object>();
        private readonly Stream _stream;

        public ContentStream(Stream stream, string fileName, long? length, string mimeType, IDictionary<string, object> extension = null) {
            SetProperties(
                fileName,
                length,
                mimeType,
                extension
                );
            _stream = stream;
        }

        public ContentStream(byte[] buffer, string fileName, long? length, string mimeType, IDictionary<string, object> extension) {
            SetProperties(
                fileName,
                length,
                mimeType,
                extension
                );
            // MemoryStream wraps the array without copying it, so later writes to buffer show in
            // the stream. A null buffer throws ArgumentNullException.
            _stream = new MemoryStream(buffer);
        }

        public ContentStream(IContentStream contentStream) {
            if (contentStream == null) {
                throw new ArgumentNullException("contentStream");
            }
            SetProperties(
                contentStream.FileName,
                contentStream.Length,
                contentStream.MimeType,
                contentStream.Extensions
                );
            // Shares the other instance's Stream object, so disposing either ContentStream closes
            // it for both.
            _stream = contentStream.Stream;
        }
        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }

        /// <summary>
        /// Extensions is copied through its setter, so a null extension becomes an empty
        /// dictionary.
        /// </summary>
        private void SetProperties(string fileName, long? length, string mimeType, IDictionary<string, object> extension) {
            FileName = fileName;
            Length = length;
            MimeType = mimeType;
            Extensions = extension;
        }

        /// <summary>
        /// Gets or sets the mime type of the content stream.
        /// </summary>
        /// <value>The mime type.</value>
        public string MimeType { get; set; }
        /// <summary>
        /// Gets and sets the length (in bytes) of the stream if known; otherwise this property is <code>null</code>.
        /// </summary>
        public long? Length { get; set; }
        /// <summary>
        /// Gets or sets the file name of the content
        /// </summary>
        /// <value>The stream file name.</value>
        public string FileName { get; set; }
        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content stream.</value>
        /// <remarks>If Length is not <code>null</code>, then it MUST be equal to the length of Stream.</remarks>
        public Stream Stream {
            get { return _stream; }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            // This class declares no finalizer, so SuppressFinalize only matters for subclasses
            // that add one.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Repeated Dispose calls do nothing. Dispose(false) releases nothing, because the
            // stream is a managed object.
            if (!this.isDisposed && disposing) {
                if (this._stream != null) {
                    _stream.Dispose();
                }
                this.isDisposed = true;
            }
        }
    }
}
