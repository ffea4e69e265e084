namespace Solmeren.IdentityModel.Protocols.HomeRealmDiscovery
{
    using System;
    using System.Web;
    using Solmeren.IdentityModel.Http;

    /// <summary>
    /// Reads home realm discovery requests from the current HTTP request.
    /// </summary>
    public class HttpHomeRealmDiscoveryMessageSerializer : HttpMessageSerializer
    {
        private static readonly Type[] MessageTypes = new Type[]
        {
            typeof(HttpHomeRealmDiscoveryRequest)
        };

        public HttpHomeRealmDiscoveryMessageSerializer()
            : base(MessageTypes, new IHttpBinding[0])
        {
        }

        /// <summary>
        /// Reads a message of type <typeparamref name="T"/> from <see cref="HttpContext.Current"/>.
        /// </summary>
        /// <exception cref="HttpMessageException">The request holds no such message.</exception>
        public T ReadMessage<T>() where T : class, IHttpProtocolMessage
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                throw new InvalidOperationException("No current HTTP context.");
            }

            T message;
            if (!this.TryReadMessage<T>(new HttpRequestWrapper(context.Request), out message) || message == null)
            {
                throw new HttpMessageException(String.Format("The request does not contain a '{0}' message.", typeof(T).Name));
            }

            return message;
        }
    }
}
