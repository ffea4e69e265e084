using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using System.Web;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Base class for Http messages.
    /// </summary>
    public abstract class HttpMessageBase
        : IHttpProtocolMessage
    {
        private Dictionary<string, string> extraData;

        private Uri baseUrl;

        private HttpDeliveryMethods method;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpMessageBase"/> class.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="method">The <see cref="HttpDeliveryMethods"/> for
        /// request processing in ASP.NET.</param>
        protected HttpMessageBase(
            Uri baseUrl,
            HttpDeliveryMethods method)
        {
            // Every message needs an absolute base URL; relative URLs are rejected before
            // HttpUtil.GetBaseUrl runs.
            Contract.Requires(baseUrl != null);
            Contract.Requires(baseUrl.IsAbsoluteUri);

            // The dictionary is created empty here, so ExtraData never returns null.
            this.extraData = new Dictionary<string, string>();
            // This stores the result of HttpUtil.GetBaseUrl, so BaseUri may differ from the URL
            // passed in.
            this.baseUrl = HttpUtil.GetBaseUrl(baseUrl);
            this.method = method;
        }

        /// <summary>
        /// Gets the base URI.
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                Contract.Ensures(Contract.Result<Uri>() != null);
                Contract.Ensures(Contract.Result<Uri>() != null);

                return this.baseUrl;
            }
        }

        /// <summary>
        /// Gets the extra data.
        /// </summary>
        /// <value>The extra data.</value>
        public IDictionary<string, string> ExtraData
        {
            get
            {
                Contract.Ensures(Contract.Result<IDictionary<string, string>>() != null);
                return this.extraData;
            }
        }

        /// <summary>
        /// Gets the <see cref="HttpDeliveryMethods"/>
        /// for this message.
        /// </summary>
        /// <value>The HTTP method.</value>
        public virtual HttpDeliveryMethods HttpMethods
        {
            // The property is virtual so a derived message can report a different delivery method
            // than the one given at construction.
            get { return this.method; }
        }

        /// <summary>
        /// Verifies that the message contains all required data, and that all data
        /// is valid.
        /// </summary>
        /// <exception cref="HttpMessageException">If the message
        /// does not contain all required fields.</exception>
        public virtual void Validate()
        {
            // The default accepts every message. Derived classes override this to throw
            // HttpMessageException when fields are missing or invalid.
            return;
        }
    }
}
