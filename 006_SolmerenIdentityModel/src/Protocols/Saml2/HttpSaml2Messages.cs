namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Http;

    /// <summary>
    /// Base of the SAML 2.0 HTTP binding messages (Redirect, POST, Artifact).
    /// </summary>
    internal abstract class HttpSaml2Message2 : HttpMessageBase
    {
        protected HttpSaml2Message2(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
        }

        [MessagePart("RelayState", AllowEmpty = true)]
        public string RelayState { get; set; }
    }

    /// <summary>
    /// Base of messages carrying an encoded protocol message (SAMLRequest / SAMLResponse) with
    /// the Redirect-binding signature parts.
    /// </summary>
    internal abstract class HttpSaml2PayloadMessage2 : HttpSaml2Message2, IHttpSaml2EncodedMessage, IHttpPayloadMessage<Saml2Message>
    {
        protected HttpSaml2PayloadMessage2(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
        }

        [MessagePart("SAMLEncoding")]
        public string Encoding { get; set; }

        [MessagePart("SigAlg")]
        public string SignatureAlgorithm { get; set; }

        [MessagePart("Signature")]
        public string Signature { get; set; }

        /// <summary>
        /// True once <see cref="IHttpEncodedMessage.Data"/> holds the plain XML.
        /// </summary>
        public bool Decoded { get; set; }

        /// <summary>
        /// The wire value (SAMLRequest or SAMLResponse).
        /// </summary>
        public abstract string Data { get; set; }

        protected abstract Saml2Message Payload { get; set; }

        string IHttpEncodedMessage.EncodingAlgorithm
        {
            get { return this.Encoding; }
        }

        Saml2Message IHttpPayloadMessage<Saml2Message>.Payload
        {
            get { return this.Payload; }
            set { this.Payload = value; }
        }
    }

    /// <summary>
    /// SAMLRequest message.
    /// </summary>
    internal class HttpSaml2RequestMessage2 : HttpSaml2PayloadMessage2
    {
        private Saml2Request request;

        public HttpSaml2RequestMessage2(Uri baseUrl, Saml2Request request, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
            Contract.Requires<ArgumentNullException>(request != null, "request");
            this.request = request;
        }

        /// <summary>
        /// Used by the serializer to create an empty message whose parts are then filled.
        /// </summary>
        internal HttpSaml2RequestMessage2(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
        }

        public Saml2Request Saml2Request
        {
            get { return this.request; }
        }

        [MessagePart("SAMLRequest", IsRequired = true)]
        public override string Data { get; set; }

        protected override Saml2Message Payload
        {
            get { return this.request; }
            set { this.request = (Saml2Request)value; }
        }
    }

    /// <summary>
    /// SAMLResponse message.
    /// </summary>
    internal class HttpSaml2ResponseMessage2 : HttpSaml2PayloadMessage2
    {
        private Saml2StatusResponse response;

        public HttpSaml2ResponseMessage2(Uri baseUrl, Saml2StatusResponse response, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
            Contract.Requires<ArgumentNullException>(response != null, "response");
            this.response = response;
        }

        /// <summary>
        /// Used by the serializer to create an empty message whose parts are then filled.
        /// </summary>
        internal HttpSaml2ResponseMessage2(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
        }

        public Saml2StatusResponse Saml2Response
        {
            get { return this.response; }
        }

        [MessagePart("SAMLResponse", IsRequired = true)]
        public override string Data { get; set; }

        protected override Saml2Message Payload
        {
            get { return this.response; }
            set { this.response = (Saml2StatusResponse)value; }
        }
    }

    /// <summary>
    /// SAMLart message of the HTTP-Artifact binding.
    /// </summary>
    internal class HttpSaml2ArtifactMessage2 : HttpSaml2Message2
    {
        public HttpSaml2ArtifactMessage2(Uri baseUrl, ISamlArtifact artifact)
            : base(baseUrl, HttpDeliveryMethods.GetRequest)
        {
            Contract.Requires<ArgumentNullException>(artifact != null, "artifact");
            this.Artifact = artifact.ToString();
        }

        /// <summary>
        /// Used by the serializer to create an empty message whose parts are then filled.
        /// </summary>
        internal HttpSaml2ArtifactMessage2(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
        }

        [MessagePart("SAMLart", IsRequired = true)]
        public string Artifact { get; set; }
    }
}
