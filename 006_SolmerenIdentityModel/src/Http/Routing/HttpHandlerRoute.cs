/*
 * Maps a URL pattern to an IHttpHandler type. The nested route handler checks the type when the
 * route is built, so a null or non-handler type fails at registration rather than on a request. It
 * then creates a new handler for each request through the type's parameterless constructor.
 */
namespace Solmeren.IdentityModel.Http.Routing
{
    using System;
    using System.Web;
    using System.Web.Routing;

    /// <summary>
    /// A route served by a new instance of an <see cref="IHttpHandler"/> type per request.
    /// </summary>
    public class HttpHandlerRoute : Route
    {
        public HttpHandlerRoute(string url, Type handlerType)
            : base(url, new HttpHandlerRouteHandler(handlerType))
        {
        }

        sealed class HttpHandlerRouteHandler : IRouteHandler
        {
            readonly Type handlerType;

            public HttpHandlerRouteHandler(Type handlerType)
            {
                if (handlerType == null)
                {
                    throw new ArgumentNullException("handlerType");
                }

                if (!typeof(IHttpHandler).IsAssignableFrom(handlerType))
                {
                    throw new ArgumentException(string.Format("The type '{0}' is not an IHttpHandler.", handlerType), "handlerType");
                }

                this.handlerType = handlerType;
            }

            public IHttpHandler GetHttpHandler(RequestContext requestContext)
            {
                // The request context is not used; the handler is chosen by its type alone.
                return (IHttpHandler)Activator.CreateInstance(this.handlerType);
            }
        }
    }
}
