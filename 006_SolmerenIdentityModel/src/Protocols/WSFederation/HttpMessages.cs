/*
 * Models WS-Federation HTTP messages as classes whose fields and properties carry MessagePart
 * attributes naming the query or form parameter they map to, with type converters for URL and date
 * values. HttpWsFedMessage holds the parameters shared by all of them and the action string. Each
 * subclass fixes its wa value in a static field and may override Validate, which calls the base
 * check first and then enforces which parameter pairs may or must appear together. The sign-in
 * request and response also hold a WS-Trust object and expose their wreq or wresult text through
 * several interfaces, all backed by one property. WsFedRequestValidator hooks into ASP.NET request
 * validation: it accepts a wreq or wresult value when a serializer limited to the two sign-in
 * types can read the request carrying it, and otherwise defers to the default check.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ComponentModel;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Web;
    using System.Web.Util;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Http.Converters;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    public partial class HttpWsFedSignOutCleanupRequestMessage : HttpWsFedMessage
    {
        /// <summary>
        /// The wa value sent for this message; each message class keeps its own in a static field
        /// marked as a required part.
        /// </summary>
        [MessagePart("wa", IsRequired = true)]
        private static string actionValue = "wsignoutcleanup1.0";

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wreply")]
        public Uri Reply { get; set; }
    }

    internal partial class HttpWsFedPseudonymRequestMessage : HttpWsFedMessage
    {
        [MessagePart("wa", IsRequired = true)]
        private static string actionValue = "wpseudo1.0";

        [MessagePart("wpseudo")]
        public string Pseudonym { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wpseudoptr")]
        public Uri PseudonymPtr { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wreply")]
        public Uri Reply { get; set; }

        [MessagePart("wresult")]
        public string Result { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wresultptr")]
        public Uri ResultPtr { get; set; }

        /// <summary>
        /// Empty strings count as absent here. Exactly one of wresult and wresultptr, and exactly
        /// one of wpseudo and wpseudoptr, must be given. Example: Result "x" with ResultPtr null
        /// passes the first pair, while both empty fails.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (!string.IsNullOrEmpty(this.Result) && this.ResultPtr != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation Pseudonym request cannot have 'wresult' and 'wresultptr' parameters set at the same time."));
            }

            if (string.IsNullOrEmpty(this.Result) && this.ResultPtr == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("Either 'wresult' or 'wresultptr' parameter needs to be specified for a WS-Federation Pseudonym request."));
            }

            if (!string.IsNullOrEmpty(this.Pseudonym) && this.PseudonymPtr != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation Pseudonym request cannot have 'wpseudo' and 'wpseudoptr' parameters set at the same time."));
            }

            if (string.IsNullOrEmpty(this.Pseudonym) && this.PseudonymPtr == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("Either 'wpseudo' or 'wpseudoptr' parameter needs to be specified for a WS-Federation Pseudonym request."));
            }
        }
    }

    internal partial class HttpWsFedAttributeRequestMessage : HttpWsFedMessage
    {
        /// <summary>
        /// The attribute request's wa value; unlike the pseudonym request, its Validate requires
        /// neither member of either pair.
        /// </summary>
        [MessagePart("wa", IsRequired = true)]
        private static string actionValue = "wattr1.0";

        [MessagePart("wattr")]
        public string Attribute { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wattrptr")]
        public Uri AttributePtr { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wreply")]
        public Uri Reply { get; set; }

        [MessagePart("wresult")]
        public string Result { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wresultptr")]
        public Uri ResultPtr { get; set; }

        /// <summary>
        /// These checks only reject both members of a pair being set at once; a request with none
        /// of wresult, wresultptr, wattr or wattrptr still passes.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (!string.IsNullOrEmpty(this.Result) && this.ResultPtr != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation Attribute request cannot have 'wresult' and 'wresultptr' parameters set at the same time."));
            }

            if (!string.IsNullOrEmpty(this.Attribute) && this.AttributePtr != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation Attribute request cannot have 'wattr' and 'wattrptr' parameters set at the same time."));
            }
        }
    }

    public partial class HttpWsFedSignOutRequestMessage : HttpWsFedMessage
    {
        [MessagePart("wa", IsRequired = true)]
        private static string actionValue = "wsignout1.0";

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wreply")]
        public Uri Reply { get; set; }
    }


    /// <summary>
    /// Base of every WS-Federation message here; on top of HttpMessageBase it adds the action
    /// string plus the wctx and wencoding parameters.
    /// </summary>
    public abstract class HttpWsFedMessage : HttpMessageBase
    {
        /// <summary>
        /// The base constructor receives baseUrl before this null check runs.
        /// </summary>
        protected HttpWsFedMessage(Uri baseUrl, HttpDeliveryMethods allowedMethods, string action)
            : base(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            this.Action = action;
        }

        public string Action { get; private set; }

        /// <summary>
        /// AllowEmpty lets an empty wctx value through, unlike the sign-in parameters declared with
        /// AllowEmpty = false.
        /// </summary>
        [MessagePart("wctx", AllowEmpty = true)]
        public string Context { get; set; }

        /// <summary>
        /// Also returned as EncodingAlgorithm by the sign-in request and response.
        /// </summary>
        [MessagePart("wencoding")]
        public string Encoding { get; set; }
    }

    public partial class HttpWsFedSignInRequestMessage : HttpWsFedMessage,
        IHttpWsFedReferenceMessage,
        IHttpMessageWithEvents,
        IHttpEncodedMessage,
        IHttpPayloadMessage<WSTrustMessage>
    {
        /// <summary>
        /// The sign-in response uses the same wa value, so wa alone does not tell the two sign-in
        /// messages apart.
        /// </summary>
        [MessagePart("wa", IsRequired = true)]
        private static string actionValue = "wsignin1.0";

        /// <summary>
        /// Held WS-Trust request, set by the token constructor or the Payload setter; it is null
        /// when the message was built from a realm alone.
        /// </summary>
        private RequestSecurityToken wstrustMessage;

        /// <summary>
        /// Both public constructors first chain to the two-argument constructor and only then check
        /// their arguments.
        /// </summary>
        public HttpWsFedSignInRequestMessage(Uri baseUrl, Uri realm, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            // A relative baseUrl is refused here as well as a null one.
            if (!baseUrl.IsAbsoluteUri)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if (realm == null)
            {
                throw new ArgumentNullException("realm");
            }

            // At least one bit inside VerbMask must be set: the default VerbMask passes, while
            // None throws.
            if ((allowedMethods & HttpDeliveryMethods.VerbMask) == HttpDeliveryMethods.None)
            {
                throw new ArgumentException("allowedMethods");
            }

            this.Realm = realm;
        }

        public HttpWsFedSignInRequestMessage(Uri baseUrl, RequestSecurityToken rst, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if (!baseUrl.IsAbsoluteUri)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if (rst == null)
            {
                throw new ArgumentNullException("rst");
            }

            if ((allowedMethods & HttpDeliveryMethods.VerbMask) == HttpDeliveryMethods.None)
            {
                throw new ArgumentException("allowedMethods");
            }

            // The realm is taken from the token's AppliesTo address, so a token without one cannot
            // become a sign-in request.
            if (rst.AppliesTo == null || rst.AppliesTo.Uri == null)
            {
                throw new ArgumentException("rst");
            }

            this.Realm = rst.AppliesTo.Uri;
            this.wstrustMessage = rst;
        }

        /// <summary>
        /// Returns the held token, or null for a request built from a realm alone.
        /// </summary>
        public RequestSecurityToken WsTrustMessage
        {
            get
            {
                return this.wstrustMessage;
            }
        }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wreply", AllowEmpty = false)]
        public Uri Reply { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wres", AllowEmpty = false)]
        public Uri Resource { get; set; }

        [MessagePart("wp", AllowEmpty = false)]
        public Uri Policy { get; set; }

        /// <summary>
        /// wct travels as XML date-time text through XmlDateTimeConverter.
        /// </summary>
        [TypeConverter(typeof(XmlDateTimeConverter))]
        [MessagePart("wct", AllowEmpty = false)]
        public DateTime? CurrentTime { get; set; }

        /// <summary>
        /// The setter is private, so only the constructors assign the realm, which is a required
        /// part.
        /// </summary>
        [MessagePart("wtrealm", AllowEmpty = false, IsRequired = true)]
        public Uri Realm { get; private set; }

        [MessagePart("wreq", AllowEmpty = false)]
        public string Request { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wreqptr", AllowEmpty = false)]
        public Uri RequestPtr { get; set; }

        [MessagePart("wauth", AllowEmpty = false)]
        public Uri AuthenticationType { get; set; }

        [MessagePart("wfed", AllowEmpty = false)]
        public string Federation { get; set; }

        [MessagePart("wfresh")]
        public Int32? Freshness { get; set; }

        [MessagePart("whr", AllowEmpty = false)]
        public string HomeRealm { get; set; }

        /// <summary>
        /// Runs the base checks, then requires wtrealm or wreply and forbids wreq together with
        /// wreqptr (an empty Request counts as absent). It then applies ValidateRequest to the held
        /// token and, if present, to its SecondaryParameters.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (this.Realm == null && this.Reply == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request must specify a 'wtrealm' or 'wreply' parameter."));
            }

            if (!string.IsNullOrEmpty(Request) && RequestPtr != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request cannot have the 'wreq' and 'wreqptr' parameter set at the same time."));
            }

            if (this.wstrustMessage != null)
            {
                this.ValidateRequest(this.wstrustMessage);
                if (this.wstrustMessage.SecondaryParameters != null)
                {
                    this.ValidateRequest(this.wstrustMessage.SecondaryParameters);
                }
            }
        }

        /// <summary>
        /// Virtual, so derived messages can change these rules. A token passes only if its
        /// RequestType is empty or the issue value, and it carries none of these: the renew, cancel
        /// or validate targets, OnBehalfOf, Issuer, or the delegation and forwarding elements.
        /// </summary>
        protected virtual void ValidateRequest(RequestSecurityToken rst)
        {
            if (rst == null)
            {
                throw new ArgumentNullException("rst");
            }

            if ((!string.IsNullOrEmpty(rst.RequestType) && rst.RequestType != "http://schemas.microsoft.com/idfx/requesttype/issue"))
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request 'wreq' parameter support only 'Issue' binding."));
            }
            // wst:Renewing not supported in WSFederation
            if (rst.RenewTarget != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request 'wreq' parameter don't supoort 'Renew' bindings elements."));

            }
            // wst:CancelTarget not supported in WSFederation
            if (rst.CancelTarget != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request 'wreq' parameter don't supoort 'Cancel' bindings elements."));

            }
            // wst:ValidateTarget not supported in WSFederation
            if (rst.ValidateTarget != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request 'wreq' parameter don't supoort 'Validate' bindings elements."));

            }
            // wst:OnBehalfOf not supported in WSFederation             
            // wsid:Issuer not supported in WSFederation
            if (rst.OnBehalfOf != null || rst.Issuer != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request 'wreq' parameter don't supoort 'OnBehalfOf' elements."));
            }
            // wst:DelegateTo, wst:Forwardable, wst:Delegatable and wst:ActAs not supported in WSFederation
            if (rst.DelegateTo != null || rst.Forwardable != null || rst.Delegatable != null || rst.ActAs != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn request 'wreq' parameter don't supoort 'Delegation and Forwarding' elements."));
            }
        }

        #region IHttpWsFedReferenceMessage

        /// <summary>
        /// This member, IHttpEncodedMessage.Data and IHttpPayloadMessage.Data all read and write
        /// Request, so the wreq text set through any of them is the same value.
        /// </summary>
        string IHttpWsFedReferenceMessage.Data
        {
            get
            {
                return this.Request;
            }
            set
            {
                this.Request = value;
            }
        }

        /// <summary>
        /// Read-only here; wreqptr changes only through RequestPtr.
        /// </summary>
        Uri IHttpWsFedReferenceMessage.DataPtr
        {
            get
            {
                return this.RequestPtr;
            }
        }

        #endregion

        #region IHttpMessageWithEvents Members

        /// <summary>
        /// Nothing happens on receipt; a received wct value stays as parsed.
        /// </summary>
        void IHttpMessageWithEvents.OnReceiving()
        {
        }

        /// <summary>
        /// Stamps wct with the current UTC time just before sending, unless the caller already set
        /// CurrentTime, which is then kept.
        /// </summary>
        void IHttpMessageWithEvents.OnSending()
        {
            if (this.CurrentTime == null)
            {
                this.CurrentTime = DateTime.UtcNow;
            }
        }

        #endregion IHttpMessageWithEvents Members

        #region IHttpEncodedMessage Members

        string IHttpEncodedMessage.Data
        {
            get
            {
                return this.Request;
            }
            set
            {
                this.Request = value;
            }
        }

        string IHttpEncodedMessage.EncodingAlgorithm
        {
            get
            {
                return this.Encoding;
            }
        }
        #endregion

        #region IHttpPayloadMessage<WSTrustMessage> Members

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        WSTrustMessage IHttpPayloadMessage<WSTrustMessage>.Payload
        {
            get
            {
                return this.wstrustMessage;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.wstrustMessage = (RequestSecurityToken)value;
            }
        }

        /// <summary>
        /// Unlike the reference and encoded-message setters, this one refuses null, so clearing
        /// wreq has to go through those setters or through Request.
        /// </summary>
        string IHttpPayloadMessage<WSTrustMessage>.Data
        {
            get
            {
                return this.Request;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.Request = value;
            }
        }

        #endregion
    }

    public partial class HttpWsFedSignInResponseMessage : HttpWsFedMessage,
        IHttpWsFedReferenceMessage,
        IHttpEncodedMessage,
        IHttpPayloadMessage<WSTrustMessage>
    {
        [MessagePart("wa", IsRequired = true)]
        private static string actionValue = "wsignin1.0";

        /// <summary>
        /// Held WS-Trust response; it is null when the message was built from a result pointer or a
        /// result string.
        /// </summary>
        private RequestSecurityTokenResponse wstrustMessage;

        /// <summary>
        /// resultPtr may be null here; Validate later demands either wresult or wresultptr.
        /// </summary>
        public HttpWsFedSignInResponseMessage(Uri baseUrl, Uri resultPtr, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if ((allowedMethods & HttpDeliveryMethods.VerbMask) == HttpDeliveryMethods.None)
            {
                throw new ArgumentException("allowedMethods");
            }

            this.ResultPtr = resultPtr;
        }

        /// <summary>
        /// Only the token is stored and Result stays unset, so Validate fails until wresult text is
        /// supplied, for example through one of the Data setters, which all write Result.
        /// </summary>
        public HttpWsFedSignInResponseMessage(Uri baseUrl, RequestSecurityTokenResponse response, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if ((allowedMethods & HttpDeliveryMethods.VerbMask) == HttpDeliveryMethods.None)
            {
                throw new ArgumentException("allowedMethods");
            }

            wstrustMessage = response;
        }

        /// <summary>
        /// The fault becomes a MessageFault wrapped in a SOAP message with no envelope version and
        /// a null action. That message is stored in a new, otherwise empty token's Properties under
        /// the key SoapMessage.
        /// </summary>
        public HttpWsFedSignInResponseMessage(Uri baseUrl, FaultException faultException, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if ((allowedMethods & HttpDeliveryMethods.VerbMask) == HttpDeliveryMethods.None)
            {
                throw new ArgumentException("allowedMethods");
            }

            if (faultException == null)
            {
                throw new ArgumentNullException("faultException");
            }

            wstrustMessage = new RequestSecurityTokenResponse();
            MessageFault messageFault = faultException.CreateMessageFault();
            Message soapMsg = Message.CreateMessage(MessageVersion.None, messageFault, null);
            wstrustMessage.Properties.Add("SoapMessage", soapMsg);
        }

        /// <summary>
        /// Stores the given SOAP message the same way the fault constructor does, on an otherwise
        /// empty response token.
        /// </summary>
        public HttpWsFedSignInResponseMessage(Uri baseUrl, Message soapMessage, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            if (baseUrl == null)
            {
                throw new ArgumentNullException("baseUrl");
            }

            if ((allowedMethods & HttpDeliveryMethods.VerbMask) == HttpDeliveryMethods.None)
            {
                throw new ArgumentException("allowedMethods");
            }

            if (soapMessage == null)
            {
                throw new ArgumentNullException("soapMessage");
            }

            wstrustMessage = new RequestSecurityTokenResponse();
            wstrustMessage.Properties.Add("SoapMessage", soapMessage);
        }

        /// <summary>
        /// This internal constructor states its argument rules through Contract.Requires instead of
        /// the explicit throws used by the public constructors.
        /// </summary>
        internal HttpWsFedSignInResponseMessage(Uri baseUrl, string result, HttpDeliveryMethods allowedMethods = HttpDeliveryMethods.VerbMask)
            : this(baseUrl, allowedMethods)
        {
            System.Diagnostics.Contracts.Contract.Requires(baseUrl != null);
            System.Diagnostics.Contracts.Contract.Requires((allowedMethods & HttpDeliveryMethods.VerbMask) != HttpDeliveryMethods.None);

            this.Result = result;
        }

        /// <summary>
        /// Returns the held token, or null for a response built from a result pointer or result
        /// string.
        /// </summary>
        public RequestSecurityTokenResponse WsTrustMessage
        {
            get
            {
                return this.wstrustMessage;
            }
        }

        [MessagePart("wresult", AllowEmpty = false)]
        public string Result { get; set; }

        [TypeConverter(typeof(UrlConverter))]
        [MessagePart("wresultptr", AllowEmpty = false)]
        public Uri ResultPtr { get; set; }

        /// <summary>
        /// An empty Result counts as absent, and exactly one of wresult and wresultptr must be
        /// given. Example: Result "abc" with ResultPtr set fails the first check, and Result empty
        /// with ResultPtr null fails the second.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            if (!string.IsNullOrEmpty(Result) && ResultPtr != null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("WS-Federation SignIn response cannot have 'wresult' and 'wresultptr' parameters set at the same time."));
            }

            if (string.IsNullOrEmpty(this.Result) && this.ResultPtr == null)
            {
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperError(new HttpMessageException("Either 'wresult' or 'wresultptr' parameter needs to be specified for a WS-Federation SignIn response."));
            }
        }

        #region IHttpWsFedReferenceMessage

        /// <summary>
        /// As in the request, all three Data members of the response map onto Result.
        /// </summary>
        string IHttpWsFedReferenceMessage.Data
        {
            get
            {
                return this.Result;
            }
            set
            {
                this.Result = value;
            }
        }

        Uri IHttpWsFedReferenceMessage.DataPtr
        {
            get
            {
                return this.ResultPtr;
            }
        }

        #endregion

        #region IHttpEncodedMessage Members

        string IHttpEncodedMessage.Data
        {
            get
            {
                return this.Result;
            }
            set
            {
                this.Result = value;
            }
        }

        string IHttpEncodedMessage.EncodingAlgorithm
        {
            get
            {
                return this.Encoding;
            }
        }
        #endregion

        #region IHttpPayloadMessage<WSTrustMessage> Members

        /// <summary>
        /// The setter casts to RequestSecurityTokenResponse, so any other WSTrustMessage type
        /// throws InvalidCastException.
        /// </summary>
        WSTrustMessage IHttpPayloadMessage<WSTrustMessage>.Payload
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
            get
            {
                return wstrustMessage;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                wstrustMessage = (RequestSecurityTokenResponse)value;
            }
        }

        string IHttpPayloadMessage<WSTrustMessage>.Data
        {
            get
            {
                return Result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                Result = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// A request validator that lets through wreq and wresult values that parse as sign-in
    /// messages, and sends every other value to the default ASP.NET check.
    /// </summary>
    public class WsFedRequestValidator : RequestValidator
    {
        /// <summary>
        /// A serializer limited to the two sign-in message types, created once per validator.
        /// </summary>
        private readonly HttpMessageSerializer validator;

        public WsFedRequestValidator()
        {
            this.validator = new HttpWsFedMessageRequestValidator();
        }

        #region RequestValidator Members

        /// <summary>
        /// A null collectionKey skips the WS-Federation handling and goes straight to the base
        /// check.
        /// </summary>
        protected override bool IsValidRequestString(HttpContext context, string value, RequestValidationSource requestValidationSource, string collectionKey, out int validationFailureIndex)
        {
            if (collectionKey != null)
            {
                // The out parameter must be assigned before the early returns; when a message
                // parses, 0 is what the caller receives.
                validationFailureIndex = 0;
                // The wrapper substitutes the raw value under validation for the entry named by
                // collectionKey, so the serializer reads that value together with the request's
                // other parameters.
                HttpRequestBase httpRequest = new UnvalidatedHttpRequestWrapper(context.Request, value, requestValidationSource, collectionKey);

                // Only Form and QueryString sources qualify, and the key is matched
                // case-sensitively, so a key spelled WREQ goes to the base check.
                if ((requestValidationSource == RequestValidationSource.Form || requestValidationSource == RequestValidationSource.QueryString) && collectionKey.Equals("wreq", StringComparison.Ordinal))
                {
                    HttpWsFedSignInRequestMessage fedMessage;
                    // A successful read accepts the value. A failed read falls through and, since
                    // the key cannot also equal wresult, on to the base check.
                    if (this.validator.TryReadMessage<HttpWsFedSignInRequestMessage>(httpRequest, out fedMessage))
                    {
                        return true;
                    }
                }
                if ((requestValidationSource == RequestValidationSource.Form || requestValidationSource == RequestValidationSource.QueryString) && collectionKey.Equals("wresult", StringComparison.Ordinal))
                {
                    HttpWsFedSignInResponseMessage fedMessage;
                    if (this.validator.TryReadMessage<HttpWsFedSignInResponseMessage>(httpRequest, out fedMessage))
                    {
                        return true;
                    }
                }
            }
            // Fallback: default ASP.NET validation decides and sets validationFailureIndex itself.
            return base.IsValidRequestString(context, value, requestValidationSource, collectionKey, out validationFailureIndex);
        }

        #endregion

        /// <summary>
        /// A serializer built with the two sign-in types and an empty binding array.
        /// </summary>
        private class HttpWsFedMessageRequestValidator : HttpMessageSerializer
        {
            private static readonly Type[] MessageTypes = { typeof(HttpWsFedSignInRequestMessage), typeof(HttpWsFedSignInResponseMessage) };

            internal HttpWsFedMessageRequestValidator() : base(MessageTypes, new IHttpBinding[0])
            {
            }
        }

        /// <summary>
        /// A request wrapper whose QueryString and Form collections are copies with the validated
        /// entry replaced.
        /// </summary>
        private class UnvalidatedHttpRequestWrapper : HttpRequestWrapper
        {
            private System.Collections.Specialized.NameValueCollection queryString = new System.Collections.Specialized.NameValueCollection();
            private System.Collections.Specialized.NameValueCollection form = new System.Collections.Specialized.NameValueCollection();

            public UnvalidatedHttpRequestWrapper(HttpRequest httpRequest, string value, RequestValidationSource requestValidationSource, string collectionKey)
                : base(httpRequest)
            {
                // Create new HttpRequest with QueryString and Form collections with unvalidated parameter(i.e. collectionKey) value
                foreach (string key in httpRequest.QueryString.AllKeys)
                {
                    // AllKeys lists each key once and the indexer returns a repeated key's values
                    // joined by commas, so the copy holds one combined entry per key.
                    if (requestValidationSource == RequestValidationSource.QueryString && collectionKey == key)
                    {
                        this.queryString.Add(key, value);
                    }
                    else
                    {
                        this.queryString.Add(key, httpRequest.QueryString[key]);
                    }
                }
                // The form is copied only when the value came from the form; for a query-string
                // value the wrapper's Form stays empty.
                if (requestValidationSource == RequestValidationSource.Form)
                {
                    foreach (string key in httpRequest.Form.AllKeys)
                    {
                        if (requestValidationSource == RequestValidationSource.Form && collectionKey == key)
                        {
                            this.form.Add(key, value);
                        }
                        else
                        {
                            this.form.Add(key, httpRequest.Form[key]);
                        }
                    }
                }
            }

            /// <summary>
            /// Both overrides return the copies held by this wrapper, never the collections of the
            /// wrapped request.
            /// </summary>
            public override System.Collections.Specialized.NameValueCollection Form
            {
                get
                {
                    return this.form;
                }
            }

            public override System.Collections.Specialized.NameValueCollection QueryString
            {
                get
                {
                    return this.queryString;
                }
            }
        }
    }
}
