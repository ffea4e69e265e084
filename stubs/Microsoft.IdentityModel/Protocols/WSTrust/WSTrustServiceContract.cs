// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the WS-Trust service side: DispatchContext, the Feb2005 and 1.3
// service contracts, WSTrustServiceContract (reads the RST, dispatches it to the token service, writes the RSTR) and WSTrustServiceHost.
namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.Linq;
    using System.Net;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Security;
    using System.Text;
    using System.Threading;
    using System.Web.Hosting;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;
    using Microsoft.IdentityModel.Configuration;
    using Microsoft.IdentityModel.Threading;

    public class DispatchContext
    {
        public IClaimsPrincipal Principal { get; set; }
        public string RequestAction { get; set; }
        public WSTrustMessage RequestMessage { get; set; }
        public string ResponseAction { get; set; }
        public RequestSecurityTokenResponse ResponseMessage { get; set; }
        public Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService SecurityTokenService { get; set; }
        public string TrustNamespace { get; set; }
    }

    [ServiceContract(Name = "IWSTrustFeb2005SyncContract", Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice")]
    public interface IWSTrustFeb2005SyncContract
    {
        [OperationContract(Name = "TrustFeb2005Issue", Action = WSTrustFeb2005Constants.NamespaceURI + "/RST/Issue", ReplyAction = WSTrustFeb2005Constants.NamespaceURI + "/RSTR/Issue")]
        Message ProcessTrustFeb2005Issue(Message message);

        [OperationContract(Name = "TrustFeb2005IssueResponse", Action = WSTrustFeb2005Constants.NamespaceURI + "/RSTR/Issue", ReplyAction = WSTrustFeb2005Constants.NamespaceURI + "/RSTR/Issue")]
        Message ProcessTrustFeb2005IssueResponse(Message message);

        [OperationContract(Name = "TrustFeb2005Cancel", Action = WSTrustFeb2005Constants.NamespaceURI + "/RST/Cancel", ReplyAction = WSTrustFeb2005Constants.NamespaceURI + "/RSTR/Cancel")]
        Message ProcessTrustFeb2005Cancel(Message message);

        [OperationContract(Name = "TrustFeb2005Renew", Action = WSTrustFeb2005Constants.NamespaceURI + "/RST/Renew", ReplyAction = WSTrustFeb2005Constants.NamespaceURI + "/RSTR/Renew")]
        Message ProcessTrustFeb2005Renew(Message message);

        [OperationContract(Name = "TrustFeb2005Validate", Action = WSTrustFeb2005Constants.NamespaceURI + "/RST/Validate", ReplyAction = WSTrustFeb2005Constants.NamespaceURI + "/RSTR/Validate")]
        Message ProcessTrustFeb2005Validate(Message message);
    }

    [ServiceContract(Name = "IWSTrust13SyncContract", Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice")]
    public interface IWSTrust13SyncContract
    {
        [OperationContract(Name = "Trust13Issue", Action = WSTrust13Constants.NamespaceURI + "/RST/Issue", ReplyAction = WSTrust13Constants.NamespaceURI + "/RSTRC/IssueFinal")]
        Message ProcessTrust13Issue(Message message);

        [OperationContract(Name = "Trust13IssueResponse", Action = WSTrust13Constants.NamespaceURI + "/RSTR/Issue", ReplyAction = WSTrust13Constants.NamespaceURI + "/RSTRC/IssueFinal")]
        Message ProcessTrust13IssueResponse(Message message);

        [OperationContract(Name = "Trust13Cancel", Action = WSTrust13Constants.NamespaceURI + "/RST/Cancel", ReplyAction = WSTrust13Constants.NamespaceURI + "/RSTR/CancelFinal")]
        Message ProcessTrust13Cancel(Message message);

        [OperationContract(Name = "Trust13Renew", Action = WSTrust13Constants.NamespaceURI + "/RST/Renew", ReplyAction = WSTrust13Constants.NamespaceURI + "/RSTR/RenewFinal")]
        Message ProcessTrust13Renew(Message message);

        [OperationContract(Name = "Trust13Validate", Action = WSTrust13Constants.NamespaceURI + "/RST/Validate", ReplyAction = WSTrust13Constants.NamespaceURI + "/RSTR/ValidateFinal")]
        Message ProcessTrust13Validate(Message message);
    }

    /// <summary>
    /// Only the synchronous Feb2005 and 1.3 contracts are implemented in this stub, so these are
    /// the only operations the host can expose; WIF's WSTrustServiceContract also implements the
    /// asynchronous contracts for both versions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WSTrustServiceContract : IWSTrustFeb2005SyncContract, IWSTrust13SyncContract
    {
        private const string Feb2005 = WSTrustFeb2005Constants.NamespaceURI;
        private const string Trust13 = WSTrust13Constants.NamespaceURI;

        public WSTrustServiceContract(SecurityTokenServiceConfiguration securityTokenServiceConfiguration)
        {
            if (securityTokenServiceConfiguration == null) throw new ArgumentNullException("securityTokenServiceConfiguration");
            this.SecurityTokenServiceConfiguration = securityTokenServiceConfiguration;
        }

        public SecurityTokenServiceConfiguration SecurityTokenServiceConfiguration { get; private set; }

        public Message ProcessTrustFeb2005Issue(Message message) { return this.ProcessFeb2005(message, Feb2005 + "/RST/Issue", Feb2005 + "/RSTR/Issue"); }
        public Message ProcessTrustFeb2005IssueResponse(Message message) { return this.ProcessFeb2005(message, Feb2005 + "/RSTR/Issue", Feb2005 + "/RSTR/Issue"); }
        public Message ProcessTrustFeb2005Cancel(Message message) { return this.ProcessFeb2005(message, Feb2005 + "/RST/Cancel", Feb2005 + "/RSTR/Cancel"); }
        public Message ProcessTrustFeb2005Renew(Message message) { return this.ProcessFeb2005(message, Feb2005 + "/RST/Renew", Feb2005 + "/RSTR/Renew"); }
        public Message ProcessTrustFeb2005Validate(Message message) { return this.ProcessFeb2005(message, Feb2005 + "/RST/Validate", Feb2005 + "/RSTR/Validate"); }

        public Message ProcessTrust13Issue(Message message) { return this.ProcessTrust13(message, Trust13 + "/RST/Issue", Trust13 + "/RSTRC/IssueFinal"); }
        public Message ProcessTrust13IssueResponse(Message message) { return this.ProcessTrust13(message, Trust13 + "/RSTR/Issue", Trust13 + "/RSTRC/IssueFinal"); }
        public Message ProcessTrust13Cancel(Message message) { return this.ProcessTrust13(message, Trust13 + "/RST/Cancel", Trust13 + "/RSTR/CancelFinal"); }
        public Message ProcessTrust13Renew(Message message) { return this.ProcessTrust13(message, Trust13 + "/RST/Renew", Trust13 + "/RSTR/RenewFinal"); }
        public Message ProcessTrust13Validate(Message message) { return this.ProcessTrust13(message, Trust13 + "/RST/Validate", Trust13 + "/RSTR/ValidateFinal"); }

        private Message ProcessFeb2005(Message message, string requestAction, string responseAction)
        {
            var c = this.SecurityTokenServiceConfiguration;
            return this.Process(message, c.WSTrustFeb2005RequestSerializer, c.WSTrustFeb2005ResponseSerializer, requestAction, responseAction, Feb2005);
        }

        private Message ProcessTrust13(Message message, string requestAction, string responseAction)
        {
            var c = this.SecurityTokenServiceConfiguration;
            return this.Process(message, c.WSTrust13RequestSerializer, c.WSTrust13ResponseSerializer, requestAction, responseAction, Trust13);
        }

        /// <summary>Reads the request body, dispatches it (through Begin/EndDispatchRequest) and answers with the serialized response.</summary>
        private Message Process(Message message, WSTrustRequestSerializer requestSerializer, WSTrustResponseSerializer responseSerializer, string requestAction, string responseAction, string trustNamespace)
        {
            if (message == null) throw new ArgumentNullException("message");
            var config = this.SecurityTokenServiceConfiguration;
            var serializationContext = new WSTrustSerializationContext(config.SecurityTokenHandlerCollectionManager, config.ServiceTokenResolver, config.IssuerTokenResolver);
            try
            {
                WSTrustMessage request;
                using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
                {
                    request = responseSerializer.CanRead(reader)
                        ? (WSTrustMessage)responseSerializer.ReadXml(reader, serializationContext)
                        : requestSerializer.ReadXml(reader, serializationContext);
                }
                var dispatchContext = new DispatchContext
                {
                    Principal = GetPrincipal(),
                    RequestAction = requestAction,
                    RequestMessage = request,
                    ResponseAction = responseAction,
                    SecurityTokenService = config.CreateSecurityTokenService(),
                    TrustNamespace = trustNamespace,
                };
                IAsyncResult result = this.BeginDispatchRequest(dispatchContext, null, null);
                dispatchContext = this.EndDispatchRequest(result);
                return Message.CreateMessage(message.Version, dispatchContext.ResponseAction, new ResponseBodyWriter(responseSerializer, dispatchContext.ResponseMessage, serializationContext));
            }
            catch (Exception e)
            {
                // WIF throws the mapped FaultException from the operation, whereas this stub turns
                // it into the reply message and rethrows the original exception only when the
                // mapper gives null.
                FaultException fault = config.ExceptionMapper.FromException(e, message.Version.Envelope == EnvelopeVersion.Soap11 ? "http://schemas.xmlsoap.org/soap/envelope/" : "http://www.w3.org/2003/05/soap-envelope", trustNamespace);
                // Mono's dispatcher answers a thrown FaultException (other than a declared FaultException<T>) with an
                // InternalServiceFault, so the fault is the reply.
                if (fault != null) return Message.CreateMessage(message.Version, fault.CreateMessageFault(), string.IsNullOrEmpty(fault.Action) ? "http://www.w3.org/2005/08/addressing/soap/fault" : fault.Action);
                throw;
            }
        }

        private static IClaimsPrincipal GetPrincipal()
        {
            var current = Thread.CurrentPrincipal as IClaimsPrincipal;
            if (current != null) return current;
            // Mono's OperationContext.ServiceSecurityContext throws when the message has no security property.
            var context = OperationContext.Current;
            var security = context == null ? null : context.IncomingMessageProperties.Security;
            if (security != null && security.ServiceSecurityContext != null && security.ServiceSecurityContext.PrimaryIdentity != null)
            {
                return ClaimsPrincipal.CreateFromIdentity(security.ServiceSecurityContext.PrimaryIdentity);
            }
            string userName = context == null ? null : BasicTransportUserName(context);
            if (userName != null)
            {
                return ClaimsPrincipal.CreateFromIdentity(new GenericIdentity(userName, "Basic"));
            }
            return new ClaimsPrincipal(new IClaimsIdentity[] { new ClaimsIdentity() });
        }

        /// <summary>
        /// Mono's HTTP transport attaches no security property for the caller it authenticated: on an endpoint whose
        /// transport demands Basic, the caller is the user of the request's Basic credentials.
        /// </summary>
        private static string BasicTransportUserName(OperationContext context)
        {
            var endpoint = context.Host.Description.Endpoints.FirstOrDefault(e => e.ListenUri == context.EndpointDispatcher.EndpointAddress.Uri);
            var transport = endpoint == null ? null : endpoint.Binding.CreateBindingElements().Find<HttpTransportBindingElement>();
            object property;
            if (transport == null || transport.AuthenticationScheme != AuthenticationSchemes.Basic
                || !context.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out property))
            {
                return null;
            }
            string header = ((HttpRequestMessageProperty)property).Headers[HttpRequestHeader.Authorization];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string credentials = Encoding.GetEncoding("Windows-1252").GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            int colon = credentials.IndexOf(':');
            return colon > 0 ? credentials.Substring(0, colon) : null;
        }

        /// <summary>
        /// This stub runs DispatchRequest synchronously and hands back a result that is already
        /// complete. Any exception is stored in that result for EndDispatchRequest, and the
        /// callback and state are only passed through. WIF's version starts the token service's
        /// asynchronous Begin operation instead.
        /// </summary>
        protected virtual IAsyncResult BeginDispatchRequest(DispatchContext dispatchContext, AsyncCallback asyncCallback, object asyncState)
        {
            var result = new TypedAsyncResult<DispatchContext>(asyncCallback, asyncState);
            try
            {
                this.DispatchRequest(dispatchContext);
            }
            catch (Exception e)
            {
                result.Complete(dispatchContext, true, e);
                return result;
            }
            result.Complete(dispatchContext, true);
            return result;
        }

        protected virtual DispatchContext EndDispatchRequest(IAsyncResult ar)
        {
            return TypedAsyncResult<DispatchContext>.End(ar);
        }

        /// <summary>Hands the request to the token service operation its request type names.</summary>
        protected virtual void DispatchRequest(DispatchContext dispatchContext)
        {
            if (dispatchContext == null) throw new ArgumentNullException("dispatchContext");
            var request = dispatchContext.RequestMessage as RequestSecurityToken;
            if (request == null) throw new InvalidOperationException("Only RequestSecurityToken messages can be dispatched.");
            var sts = dispatchContext.SecurityTokenService;
            switch (request.RequestType)
            {
                case RequestTypes.Issue:
                    dispatchContext.ResponseMessage = sts.Issue(dispatchContext.Principal, request);
                    break;
                case RequestTypes.Cancel:
                    dispatchContext.ResponseMessage = sts.Cancel(dispatchContext.Principal, request);
                    break;
                case RequestTypes.Renew:
                    dispatchContext.ResponseMessage = sts.Renew(dispatchContext.Principal, request);
                    break;
                case RequestTypes.Validate:
                    dispatchContext.ResponseMessage = sts.Validate(dispatchContext.Principal, request);
                    break;
                default:
                    throw new InvalidOperationException("Unrecognized RequestType '" + request.RequestType + "'.");
            }
        }

        private sealed class ResponseBodyWriter : BodyWriter
        {
            private readonly WSTrustResponseSerializer serializer;
            private readonly RequestSecurityTokenResponse response;
            private readonly WSTrustSerializationContext context;

            public ResponseBodyWriter(WSTrustResponseSerializer serializer, RequestSecurityTokenResponse response, WSTrustSerializationContext context)
                : base(true)
            {
                this.serializer = serializer;
                this.response = response;
                this.context = context;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                this.serializer.WriteXml(this.response, writer, this.context);
            }
        }
    }

    /// <summary>Hosts a WSTrustServiceContract instance; the service certificate comes from the token service configuration.</summary>
    public class WSTrustServiceHost : ServiceHost
    {
        public WSTrustServiceHost(WSTrustServiceContract serviceContract, params Uri[] baseAddresses)
            : base(serviceContract, baseAddresses)
        {
            if (serviceContract == null) throw new ArgumentNullException("serviceContract");
            this.ServiceContract = serviceContract;
        }

        public WSTrustServiceContract ServiceContract { get; private set; }

        public SecurityTokenServiceConfiguration SecurityTokenServiceConfiguration
        {
            get { return this.ServiceContract.SecurityTokenServiceConfiguration; }
        }

        protected override void InitializeRuntime()
        {
            var certificate = this.SecurityTokenServiceConfiguration.ServiceCertificate;
            if (certificate != null && this.Credentials.ServiceCertificate.Certificate == null)
            {
                this.Credentials.ServiceCertificate.Certificate = certificate;
            }
            // Mono keeps the host's Credentials out of the description, and its HTTP transport then refuses every
            // caller of an authenticating endpoint. Under ASP.NET it hands the user name validator the user the site
            // signed in, with no password, and its Windows validator refuses that.
            if (this.Description.Behaviors.Find<ServiceCredentials>() == null)
            {
                this.Description.Behaviors.Add(this.Credentials);
            }
            var userNames = this.Credentials.UserNameAuthentication;
            if (HostingEnvironment.IsHosted && userNames.UserNamePasswordValidationMode == UserNamePasswordValidationMode.Windows)
            {
                userNames.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
                userNames.CustomUserNamePasswordValidator = new SignedInUserValidator();
            }
            this.ConfigureMetadata();
            base.InitializeRuntime();
        }

        /// <summary>Accepts the user the hosting site signed in; an anonymous request has no user name.</summary>
        private sealed class SignedInUserValidator : UserNamePasswordValidator
        {
            public override void Validate(string userName, string password)
            {
                if (string.IsNullOrEmpty(userName)) throw new SecurityTokenValidationException("The site signed in no user.");
            }
        }

        /// <summary>
        /// The body is empty in this stub, so the host publishes no metadata; WIF's version sets up
        /// metadata publishing for the host.
        /// </summary>
        protected virtual void ConfigureMetadata()
        {
        }
    }
}
