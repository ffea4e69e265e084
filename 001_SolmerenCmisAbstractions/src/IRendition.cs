/*
 * A rendition stream of a document: stream id, MIME type, length, kind and title, with optional
 * height and width and a separate rendition document id.
 */
namespace Solmeren.Cmis.Abstractions
{
    public interface IRendition : IExtensionData
    {
        string StreamId { get; }
        string MimeType { get; }
        long Length { get; }
        string Kind { get; }
        string Title { get; }
        long? Height { get; }
        long? Width { get; }
        string RenditionDocumentId { get; }
    }
}
