/*
 * Rendition kind strings for no rendition and for a thumbnail.
 */
namespace Solmeren.Cmis.Constants {
    public static class RednitionKinds {
        public static readonly string None = "cmis:none";
        public static readonly string Thumbnail = "cmis:thumbnail";
    }
}
