// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the WS-Federation message helpers 006 calls (WSFederationMessage.GetBaseUrl)
// and WSFederationMessageException.
namespace Microsoft.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.Runtime.Serialization;

    public abstract class WSFederationMessage
    {
        /// <summary>The URL without its query string and fragment.</summary>
        public static Uri GetBaseUrl(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException("uri");
            return new Uri(uri.GetLeftPart(UriPartial.Path));
        }
    }

    [Serializable]
    public class WSFederationMessageException : Exception
    {
        public WSFederationMessageException() { }
        public WSFederationMessageException(string message) : base(message) { }
        public WSFederationMessageException(string message, Exception innerException) : base(message, innerException) { }
        protected WSFederationMessageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
