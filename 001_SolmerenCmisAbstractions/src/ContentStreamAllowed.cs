/*
 * Whether a document type forbids, permits or requires a content stream.
 */
namespace Solmeren.Cmis.Abstractions
{
    public enum ContentStreamAllowed
    {
        NotAllowed,
        Allowed,
        Required
    }
}
