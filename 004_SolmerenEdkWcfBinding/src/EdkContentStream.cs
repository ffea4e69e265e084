/*
 * Exposes the Base64 content of one XML element as a forward-only, read-only Stream, decoding
 * bytes straight from an XmlDictionaryReader on each Read. The first Read steps into the element,
 * and each later Read pulls decoded bytes until the reader reports no more content. Disposing the
 * stream closes the reader.
 */
using System;
using System.IO;
using System.Xml;

namespace Solmeren.Edk.WcfBinding
{
    /// <summary>
    /// Read-only stream over the Base64 text of a streamed message's content element; the bytes
    /// are decoded from the message body as they are read.
    /// </summary>
    internal sealed class EdkContentStream : Stream
    {
        private readonly XmlDictionaryReader reader;
        private bool isStarted;
        private bool isAtEnd;

        /// <summary>
        /// The reader must stand on the content element.
        /// </summary>
        public EdkContentStream(XmlDictionaryReader reader)
        {
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!isStarted)
            {
                isStarted = true;
                // IsEmptyElement must be read before ReadStartElement, because that call moves
                // past the start tag. An empty element such as a self-closed content tag has no
                // text, so the stream ends at once.
                isAtEnd = reader.IsEmptyElement;
                reader.ReadStartElement();
            }

            // A zero count returns 0 without advancing the reader or setting isAtEnd.
            if (isAtEnd || count == 0)
            {
                return 0;
            }

            // Returns up to count decoded bytes. A result of 0 means the Base64 text is used up,
            // which sets isAtEnd so later reads return 0 without touching the reader.
            var read = reader.ReadContentAsBase64(buffer, offset, count);
            isAtEnd = read == 0;
            return read;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The stream owns the reader: after disposal the caller can't keep reading from
                // it.
                reader.Close();
            }

            base.Dispose(disposing);
        }
    }
}
