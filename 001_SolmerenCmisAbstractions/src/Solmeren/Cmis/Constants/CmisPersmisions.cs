/*
 * Permission name strings for read, write and all access.
 */
namespace Solmeren.Cmis.Constants {
    public static class CmisPersmisions {
        public static readonly string Read = "cmis:read";
        public static readonly string Write = "cmis:write";
        public static readonly string All = "cmis:all";
    }
}
