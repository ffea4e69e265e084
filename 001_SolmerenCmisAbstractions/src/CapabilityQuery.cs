namespace Solmeren.Cmis.Abstractions
{
    /// <summary>
    /// Which query kinds a repository supports: metadata, full text, or both.
    /// </summary>
    public enum CapabilityQuery
    {
        None,
        MetadataOnly,
        FullTextOnly,
        BothSeparate,
        BothCombined
    }
}
