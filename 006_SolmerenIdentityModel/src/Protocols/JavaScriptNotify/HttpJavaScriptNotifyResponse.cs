namespace Solmeren.IdentityModel.Protocols.JavaScriptNotify
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Runtime.Serialization;
    using Solmeren.IdentityModel.Http;

    /// <summary>
    /// Represents the token data carried by a javascript notify response
    /// </summary>
    [DataContract]
    internal class JavaScriptNotifyGraph
    {
        /// <summary>
        /// Gets/Sets the token returned from the STS
        /// </summary>
        [DataMember(Name = JavaScriptNotifyConstants.Parameters.SecurityToken)]
        public string SecurityToken { get; set; }

        /// <summary>
        /// Gets/Sets the URI that represents the type of token returned.
        /// </summary>
        [DataMember(Name = JavaScriptNotifyConstants.Parameters.TokenType)]
        public string TokenType { get; set; }

        /// <summary>
        /// Gets/Sets the expiration time of the token.
        /// </summary>
        [DataMember(Name = JavaScriptNotifyConstants.Parameters.Expires)]
        public ulong Expires { get; set; }

        /// <summary>
        /// Gets/Sets the creation time of the token.
        /// </summary>
        [DataMember(Name = JavaScriptNotifyConstants.Parameters.Created)]
        public ulong Created { get; set; }

        /// <summary>
        /// Context value that correlates an RST and RSTR.
        /// </summary>
        [DataMember(Name = JavaScriptNotifyConstants.Parameters.Context)]
        public string Context { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the party that requested the security token.
        /// </summary>
        [DataMember(Name = JavaScriptNotifyConstants.Parameters.AppliesTo)]
        public string AppliesTo { get; set; }
    }

    /// <summary>
    /// Represents a javascript notify response carrying a <see cref="JavaScriptNotifyGraph"/>
    /// </summary>
    class HttpJavaScriptNotifyResponse : HttpMessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpJavaScriptNotifyResponse"/> class
        /// </summary>
        /// <param name="baseUrl">Base URL for relative endpoints</param>
        public HttpJavaScriptNotifyResponse(Uri baseUrl)
            :base(baseUrl, HttpDeliveryMethods.PostRequest)
        {
            // This public constructor always uses PostRequest. The internal overload below lets
            // the delivery method be chosen.
            Contract.Requires<ArgumentNullException>(baseUrl != null, "baseUrl != null");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpJavaScriptNotifyResponse"/> class
        /// </summary>
        /// <param name="baseUrl">Base URL for relative endpoints</param>
        /// <param name="method">Http delivery method to be used.</param>
        internal HttpJavaScriptNotifyResponse(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
            Contract.Requires(baseUrl != null, "baseUrl != null");
        }

        /// <summary>
        /// Gets or sets the Graph.
        /// </summary>
        [MessagePart(IsRequired = true)]
        public JavaScriptNotifyGraph Graph { get; set; }
    }
}
