using System;
using System.Collections.Generic;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Contract for the creation of IHttpMessage objects.
    /// </summary>
    public interface IHttpMessageFactory
    {
        /// <summary>
        /// Creates an http message.
        /// </summary>
        /// <param name="baseUrl">Url of the HTTP request.</param>
        /// <param name="method">HTTP verb.</param>
        /// <param name="fields">HTTP request form or querystring parameters.  Can be null.</param>
        /// <returns>A strongly-typed IHttpMessage based on the specified protocol.</returns>
        IHttpMessage CreateMessage(Uri baseUrl, HttpDeliveryMethods method, IDictionary<string, string> fields);
    }
}
