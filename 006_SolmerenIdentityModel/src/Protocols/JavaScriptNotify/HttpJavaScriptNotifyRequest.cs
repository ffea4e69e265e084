namespace Solmeren.IdentityModel.Protocols.JavaScriptNotify
{
    using System;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Http;

    /// <summary>
    /// Represents RST
    /// </summary>
    class HttpJavaScriptNotifyRequest : HttpMessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpJavaScriptNotifyRequest"/> class
        /// </summary>
        /// <param name="baseUrl">Base URL for relative endpoints</param>
        /// <param name="method">Http delivery method to be used.</param>
        internal HttpJavaScriptNotifyRequest(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
            // The base constructor has already received baseUrl when this check runs.
            Contract.Requires(baseUrl != null, "baseUrl != null");
        }

        /// <summary>
        /// Initializes a request addressed to the issuer, with the reply URL and context.
        /// </summary>
        internal HttpJavaScriptNotifyRequest(Uri issuerUri, Uri replyUrl, string context)
            : base(issuerUri, HttpDeliveryMethods.GetRequest)
        {
            this.IssuerUri = issuerUri;
            this.ReplyUrl = replyUrl;
            this.Context = context;
        }

        /// <summary>
        /// Gets or sets the javascript notify issuer URI of the RP.
        /// </summary>
        /// <value>A URI that identifies the issuer of the javascript notify.</value>
        [MessagePart(IsRequired = true)]
        internal Uri IssuerUri { get; private set; }

        /// <summary>
        /// Gets or sets the URL to which to send the token issuance response.
        /// </summary>
        /// <value>A URL that specifies where to send the issuance response. Can be NULL.</value>
        [MessagePart(IsRequired = false)]
        internal Uri ReplyUrl { get; private set; }

        /// <summary>
        /// Gets or sets the context that is included in the request.
        /// </summary>
        /// <value>A context string.</value>
        [MessagePart(IsRequired = false, AllowEmpty = true)]
        internal string Context { get; private set; }
    }
}
