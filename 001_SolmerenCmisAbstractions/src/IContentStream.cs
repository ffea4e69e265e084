/*
 * Disposable content of a document: its MIME type, its file name, a length that may be null when
 * unknown, and the Stream itself.
 */
using System;
using System.IO;

namespace Solmeren.Cmis.Abstractions
{
    public interface IContentStream : IDisposable, IExtensionData
    {
        string MimeType { get; }
        long? Length { get; }
        string FileName { get; }
        Stream Stream { get; }
    }
}
