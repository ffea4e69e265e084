/*
 * Turns the token issuer configuration section into WCF service endpoints on a ServiceHost.
 * ApplyConfiguration walks the configured trust endpoints and skips disabled ones. For each
 * enabled one it uses three tables filled by the constructor to resolve the mode to a binding
 * builder and a SecurityMode, and the version string to a TrustVersion. It then calls the builder,
 * which creates and tunes a binding and hands it to AddEndpoint. AddEndpoint attaches the
 * synchronous WS-Trust contract for that version at a relative address and adds two endpoint
 * behaviors. The nested behavior edits exported WSDL so that each known port type keeps only its
 * Issue operation, dropping the other operations along with their messages, binding operations and
 * operation policies.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Diagnostics.CodeAnalysis;
    using System.IdentityModel.Tokens;
    using System.Web.Services.Description;
    using System.Xml;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Protocols.WSSecurityPolicy;
    using Solmeren.IdentityModel.Protocols.WSTrust.Bindings;
    using Solmeren.IdentityModel.Protocols.WSTrust.ContractImplementations;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Security;
    using System.Linq;
    using Diagnostic;
    using Binding = System.ServiceModel.Channels.Binding;
    using Message = System.Web.Services.Description.Message;
    using ServiceDescription = System.Web.Services.Description.ServiceDescription;

    /// <summary>
    /// Besides the three lookup tables it holds no state, and those tables are written only in the
    /// constructor and only read afterwards.
    /// </summary>
    internal class ProtocolGenerator
    {
        /// <summary>
        /// Maps a configured endpoint mode to the method that builds its binding; the default
        /// string comparer makes keys case-sensitive, so "username" would not match "Username".
        /// </summary>
        private readonly Dictionary<string, AuthenticationElementHandler> authenticationElementHandlers = new Dictionary<string, AuthenticationElementHandler>();
        /// <summary>
        /// Maps the same mode strings to the SecurityMode handed to the builder; its key set must
        /// stay identical to authenticationElementHandlers, because ApplyConfiguration reports a
        /// mode missing here as a configuration error.
        /// </summary>
        private readonly Dictionary<string, SecurityMode> securityModeForEndpointMode = new Dictionary<string, SecurityMode>();
        /// <summary>
        /// Only these two version strings are accepted; AddEndpoint switches on the same literals
        /// to pick the contract, so both places must change together.
        /// </summary>
        private readonly Dictionary<string, TrustVersion> wsTrustVersions = new Dictionary<string, TrustVersion>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolGenerator"/> class.
        /// </summary>
        public ProtocolGenerator()
        {
            // The names follow a pattern: bare names and IssuedToken names without "Mixed" get
            // Message, names ending in "Transport" and "LocalWindows" get Transport, and names
            // containing "Mixed" get TransportWithMessageCredential; Add throws on a duplicate
            // key, so a repeated entry fails construction.
            securityModeForEndpointMode.Add("Certificate", SecurityMode.Message);
            securityModeForEndpointMode.Add("Username", SecurityMode.Message);
            securityModeForEndpointMode.Add("Windows", SecurityMode.Message);
            securityModeForEndpointMode.Add("LocalWindows", SecurityMode.Transport);
            securityModeForEndpointMode.Add("WindowsTransport", SecurityMode.Transport);
            securityModeForEndpointMode.Add("CertificateTransport", SecurityMode.Transport);
            securityModeForEndpointMode.Add("UsernameBasicTransport", SecurityMode.Transport);
            securityModeForEndpointMode.Add("UsernameDigestTransport", SecurityMode.Transport);
            securityModeForEndpointMode.Add("CertificateMixed", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("UsernameMixed", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("WindowsMixed", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("KerberosMixed", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenAsymmetricBasic256", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenAsymmetricBasic256Sha256", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenSymmetricBasic256", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenSymmetricBasic256Sha256", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenSymmetricTripleDes", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenSymmetricTripleDesSha256", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenMixedAsymmetricBasic256", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenMixedAsymmetricBasic256Sha256", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenMixedSymmetricBasic256", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenMixedSymmetricBasic256Sha256", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenMixedSymmetricTripleDes", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenMixedSymmetricTripleDesSha256", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("UsernameWse3", SecurityMode.Message);
            securityModeForEndpointMode.Add("UsernameMixedWse3", SecurityMode.TransportWithMessageCredential);
            securityModeForEndpointMode.Add("IssuedTokenSymmetricBasic256Wse3", SecurityMode.Message);
            securityModeForEndpointMode.Add("IssuedTokenMixedSymmetricBasic256Wse3", SecurityMode.TransportWithMessageCredential);

            // Several modes share one builder, which then branches on endpoint.Mode for finer
            // settings, so a new mode may need a case inside the builder as well as entries in
            // both tables; "LocalWindows" is the only mode routed to the TCP builder.
            authenticationElementHandlers.Add("Certificate", new AuthenticationElementHandler(CreateCertificateWSTrustBinding));
            authenticationElementHandlers.Add("Username", new AuthenticationElementHandler(CreateUserNameWSTrustBinding));
            authenticationElementHandlers.Add("Windows", new AuthenticationElementHandler(CreateWindowsWSTrustBinding));
            authenticationElementHandlers.Add("LocalWindows", new AuthenticationElementHandler(CreateWindowsNetTcpWSTrustBinding));
            authenticationElementHandlers.Add("WindowsTransport", new AuthenticationElementHandler(CreateWindowsWSTrustBinding));
            authenticationElementHandlers.Add("CertificateTransport", new AuthenticationElementHandler(CreateCertificateWSTrustBinding));
            authenticationElementHandlers.Add("UsernameBasicTransport", new AuthenticationElementHandler(CreateUserNameWSTrustBinding));
            authenticationElementHandlers.Add("UsernameDigestTransport", new AuthenticationElementHandler(CreateUserNameWSTrustBinding));
            authenticationElementHandlers.Add("CertificateMixed", new AuthenticationElementHandler(CreateCertificateWSTrustBinding));
            authenticationElementHandlers.Add("UsernameMixed", new AuthenticationElementHandler(CreateUserNameWSTrustBinding));
            authenticationElementHandlers.Add("WindowsMixed", new AuthenticationElementHandler(CreateWindowsWSTrustBinding));
            authenticationElementHandlers.Add("KerberosMixed", new AuthenticationElementHandler(CreateKerberosWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenAsymmetricBasic256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenAsymmetricBasic256Sha256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenSymmetricBasic256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenSymmetricBasic256Sha256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenSymmetricTripleDes", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenSymmetricTripleDesSha256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedAsymmetricBasic256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedAsymmetricBasic256Sha256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedSymmetricBasic256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedSymmetricBasic256Sha256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedSymmetricTripleDes", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedSymmetricTripleDesSha256", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("UsernameWse3", new AuthenticationElementHandler(CreateUserNameWSTrustBinding));
            authenticationElementHandlers.Add("UsernameMixedWse3", new AuthenticationElementHandler(CreateUserNameWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenSymmetricBasic256Wse3", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));
            authenticationElementHandlers.Add("IssuedTokenMixedSymmetricBasic256Wse3", new AuthenticationElementHandler(CreateIssuedTokenWSTrustBinding));

            // The keys are the literal values expected in endpoint.Version.
            wsTrustVersions.Add("wstrust2005", TrustVersion.WSTrustFeb2005);
            wsTrustVersions.Add("wstrust13", TrustVersion.WSTrust13);
        }

        /// <summary>
        /// Adds endpoints in the order they appear in TrustEndpoints; one endpoint's failure does
        /// not prevent the others from being added, except for an unknown mode.
        /// </summary>
        public void ApplyConfiguration(ServiceHost host, TokenIssuerSection serviceState)
        {
            Contract.Requires<ArgumentNullException>(host != null);
            Contract.Requires<ArgumentNullException>(serviceState != null);

            foreach (EndpointElement endpoint in serviceState.SecurityTokenService.TrustEndpoints)
            {
                // A disabled endpoint is never looked up, so an invalid mode or version on it
                // raises nothing.
                if (endpoint.Enabled)
                {
                    AuthenticationElementHandler handler;
                    // This lookup sits outside the try block below, so an unknown mode escapes
                    // ApplyConfiguration and leaves every later endpoint unadded.
                    if (!authenticationElementHandlers.TryGetValue(endpoint.Mode, out handler))
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(endpoint, "mode", new ArgumentException("Don't resolve handler."));
                    }

                    // Everything thrown from here for this endpoint, including the version and
                    // mode errors below and the address and version checks in AddEndpoint, is
                    // caught and traced, and the loop then continues with the next endpoint.
                    try
                    {
                        TrustVersion trustVersion;
                        if (!wsTrustVersions.TryGetValue(endpoint.Version, out trustVersion))
                        {
                            throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(endpoint, "version", null);
                        }
                        SecurityMode securityMode;
                        // The two tables share their keys, so this lookup succeeds whenever the
                        // handler lookup above did.
                        if (!securityModeForEndpointMode.TryGetValue(endpoint.Mode, out securityMode))
                        {
                            throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(endpoint, "mode", null);
                        }

                        // For example, Mode "UsernameMixed" with Version "wstrust13" calls
                        // CreateUserNameWSTrustBinding with TrustVersion.WSTrust13 and
                        // SecurityMode.TransportWithMessageCredential.
                        handler(host, endpoint, trustVersion, securityMode);
                    }
                    catch (Exception e)
                    {
                        // Exceptions that ExceptionUtility.IsFatal flags are rethrown with their
                        // stack intact; all others are only traced at Error level.
                        if (ExceptionUtility.IsFatal(e))
                        {
                            throw;
                        }
                        DiagnosticTools.ExceptionUtil.TraceHandledException(e, System.Diagnostics.TraceEventType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// The last step shared by every builder: it checks the address, selects the contract from
        /// the version string and registers the endpoint with the host.
        /// </summary>
        private void AddEndpoint(ServiceHost host, EndpointElement endpoint, Binding binding)
        {
            Contract.Requires(endpoint != null);
            // A missing or empty address or a null mode skips the endpoint silently, with no
            // exception and no trace.
            if (endpoint.Address == null || string.IsNullOrEmpty(endpoint.Address.ToString()) || endpoint.Mode == null)
            {
                return;
            }
            else if (endpoint.Address.IsAbsoluteUri)
            {
                // Only relative addresses are accepted; WCF combines a relative address with the
                // host base address whose scheme matches the binding to form the final endpoint
                // URI.
                throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(endpoint, "address", new ArgumentException("Addres Must be Relative Url."));
            }
            ServiceEndpoint serviceEndopoint = null;
            // This repeats the version check from ApplyConfiguration with the same two strings;
            // only the synchronous contract interfaces are registered.
            switch (endpoint.Version)
            {
                case "wstrust2005":
                    serviceEndopoint =
                        host.AddServiceEndpoint(typeof(Microsoft.IdentityModel.Protocols.WSTrust.IWSTrustFeb2005SyncContract), binding, endpoint.Address);
                    break;
                case "wstrust13":
                    serviceEndopoint =
                        host.AddServiceEndpoint(typeof(Microsoft.IdentityModel.Protocols.WSTrust.IWSTrust13SyncContract), binding, endpoint.Address);
                    break;
                default:
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(endpoint, "version", null);
            }
            // Both behaviors are added to every endpoint. SolmerenStsEndpointBehavior trims the
            // published WSDL down to the Issue operation.
            serviceEndopoint.Behaviors.Add(new SolmerenStsEndpointBehavior());
            serviceEndopoint.Behaviors.Add(new WSSecurityPolicy12BugFixBehavior());
        }

        /// <summary>
        /// Shared by "Certificate", "CertificateTransport" and "CertificateMixed"; these differ
        /// only in the SecurityMode passed in, and the Namespace value is the same literal every
        /// WS-Trust builder sets.
        /// </summary>
        private void CreateCertificateWSTrustBinding(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode)
        {
            Contract.Requires(trustVersion != null);
            Contract.Requires(endpoint != null);
            WSTrustBindingBase wsTrustBinding = new CertificateWSTrustBinding(securityMode)
            {
                // Force WS-Trust version
                TrustVersion = trustVersion,
                Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice",
                EnableRsaProofKeys = true,
            };
            AddEndpoint(host, endpoint, wsTrustBinding);
        }

        /// <summary>
        /// Serves all fourteen IssuedToken modes; the switch chooses the key type and algorithm
        /// suite, and the common settings come after it so they reach whichever binding instance
        /// the switch leaves in place.
        /// </summary>
        private void CreateIssuedTokenWSTrustBinding(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode)
        {
            Contract.Requires(trustVersion != null);
            Contract.Requires(endpoint != null);
            IssuedTokenWSTrustBinding wsTrustBinding = new IssuedTokenWSTrustBinding();
            // Each "Mixed" mode shares a case with its non-mixed twin because only SecurityMode
            // tells them apart; cases that do not assign AlgorithmSuite keep the binding's default
            // suite.
            switch (endpoint.Mode)
            {
                case "IssuedTokenAsymmetricBasic256":
                case "IssuedTokenMixedAsymmetricBasic256":
                    wsTrustBinding.KeyType = SecurityKeyType.AsymmetricKey;
                    break;
                case "IssuedTokenAsymmetricBasic256Sha256":
                case "IssuedTokenMixedAsymmetricBasic256Sha256":
                    wsTrustBinding.KeyType = SecurityKeyType.AsymmetricKey;
                    wsTrustBinding.AlgorithmSuite = SecurityAlgorithmSuite.Basic256Sha256;
                    break;
                case "IssuedTokenSymmetricBasic256":
                case "IssuedTokenMixedSymmetricBasic256":
                    wsTrustBinding.KeyType = SecurityKeyType.SymmetricKey;
                    break;
                case "IssuedTokenSymmetricBasic256Wse3":
                case "IssuedTokenMixedSymmetricBasic256Wse3":
                    // This replaces the instance created above, so KeyType is assigned afterwards
                    // on the new Wse3 binding.
                    wsTrustBinding = new Wse3IssuedTokenWSTrustBinding { Wse3Interoperability = true };
                    wsTrustBinding.KeyType = SecurityKeyType.SymmetricKey;
                    break;
                case "IssuedTokenSymmetricBasic256Sha256":
                case "IssuedTokenMixedSymmetricBasic256Sha256":
                    wsTrustBinding.KeyType = SecurityKeyType.SymmetricKey;
                    wsTrustBinding.AlgorithmSuite = SecurityAlgorithmSuite.Basic256Sha256;
                    break;
                case "IssuedTokenSymmetricTripleDes":
                case "IssuedTokenMixedSymmetricTripleDes":
                    wsTrustBinding.KeyType = SecurityKeyType.SymmetricKey;
                    wsTrustBinding.AlgorithmSuite = SecurityAlgorithmSuite.TripleDes;
                    break;
                case "IssuedTokenSymmetricTripleDesSha256":
                case "IssuedTokenMixedSymmetricTripleDesSha256":
                    wsTrustBinding.KeyType = SecurityKeyType.SymmetricKey;
                    wsTrustBinding.AlgorithmSuite = SecurityAlgorithmSuite.TripleDesSha256;
                    break;
            }
            // These assignments follow the switch so they apply to the Wse3 replacement as well as
            // to the original instance.
            wsTrustBinding.TrustVersion = trustVersion;
            // Unlike the other WS-Trust builders, the security mode is set through a property here
            // rather than passed to a constructor.
            wsTrustBinding.SecurityMode = securityMode;
            wsTrustBinding.Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice";
            wsTrustBinding.EnableRsaProofKeys = true;
            AddEndpoint(host, endpoint, wsTrustBinding);
        }

        /// <summary>
        /// Only "KerberosMixed" is routed here, so securityMode is always
        /// TransportWithMessageCredential for this binding.
        /// </summary>
        private void CreateKerberosWSTrustBinding(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode)
        {
            Contract.Requires(trustVersion != null);
            Contract.Requires(endpoint != null);
            WSTrustBindingBase wsTrustBinding = new KerberosWSTrustBinding(securityMode)
            {
                // Force WS-Trust version
                TrustVersion = trustVersion,
                EnableRsaProofKeys = true,
                Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice"
            };
            AddEndpoint(host, endpoint, wsTrustBinding);
        }

        /// <summary>
        /// Serves the six Username modes; the switch adds the HTTP credential type for the two
        /// transport modes and swaps in a Wse3 binding for the two Wse3 modes, while "Username" and
        /// "UsernameMixed" keep the defaults.
        /// </summary>
        private void CreateUserNameWSTrustBinding(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode)
        {
            Contract.Requires(trustVersion != null);
            Contract.Requires(endpoint != null);
            UserNameWSTrustBinding wsTrustBinding = new UserNameWSTrustBinding(securityMode);

            switch (endpoint.Mode)
            {
                // Digest and Basic choose how the username credential is carried at the HTTP
                // transport level; both of these modes map to SecurityMode.Transport.
                case "UsernameDigestTransport":
                    wsTrustBinding.ClientCredentialType = HttpClientCredentialType.Digest;
                    break;

                case "UsernameBasicTransport":
                    wsTrustBinding.ClientCredentialType = HttpClientCredentialType.Basic;
                    break;

                case "UsernameWse3":
                case "UsernameMixedWse3":
                    // The binding created above is discarded and securityMode is passed again to
                    // the replacement.
                    wsTrustBinding = new Wse3UserNameWSTrustBinding(securityMode) { Wse3Interoperability = true };
                    break;
            }

            // Force WS-Trust version
            wsTrustBinding.TrustVersion = trustVersion;
            // These assignments follow the switch so they also land on the Wse3 replacement.
            wsTrustBinding.Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice";
            wsTrustBinding.EnableRsaProofKeys = true;
            AddEndpoint(host, endpoint, wsTrustBinding);
        }

        /// <summary>
        /// Reached only for "LocalWindows" and builds a plain NetTcpBinding, so trustVersion is
        /// never applied to the binding; the version still selects the contract in AddEndpoint, and
        /// the false argument turns reliable sessions off.
        /// </summary>
        private void CreateWindowsNetTcpWSTrustBinding(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode)
        {
            Contract.Requires(trustVersion != null);
            Contract.Requires(endpoint != null);
            NetTcpBinding wsTrustBinding = new NetTcpBinding(securityMode, false)
            {
                Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice"
            };

            // Transport security authenticates the caller with its Windows credentials over TCP,
            // matching the Transport mode mapped for "LocalWindows".
            wsTrustBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
            // 0x200000 is 2,097,152 bytes (2 MiB); the same limit is used for the whole message
            // and for the reader quotas below.
            wsTrustBinding.MaxReceivedMessageSize = 0x200000L;
            wsTrustBinding.ReaderQuotas.MaxArrayLength = 0x200000;
            wsTrustBinding.ReaderQuotas.MaxStringContentLength = 0x200000;
            // Allows 64 pending connections per logical processor; for example, 8 processors give
            // a backlog of 512.
            wsTrustBinding.ListenBacklog = 0x40 * Environment.ProcessorCount;
            AddEndpoint(host, endpoint, wsTrustBinding);
        }

        /// <summary>
        /// Shared by "Windows", "WindowsTransport" and "WindowsMixed", which differ only in the
        /// SecurityMode passed in.
        /// </summary>
        private void CreateWindowsWSTrustBinding(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode)
        {
            Contract.Requires(trustVersion != null);
            Contract.Requires(endpoint != null);
            WSTrustBindingBase wsTrustBinding = new WindowsWSTrustBinding(securityMode)
            {
                // Force WS-Trust version
                TrustVersion = trustVersion,
                EnableRsaProofKeys = true,
                Namespace = "http://schemas.microsoft.com/ws/2008/06/identity/securitytokenservice"
            };
            AddEndpoint(host, endpoint, wsTrustBinding);
        }

        /// <summary>
        /// Class SolmerenSTSEndpointBehavior.
        /// </summary>
        private class SolmerenStsEndpointBehavior : IWsdlExportExtension, IEndpointBehavior
        {
            /// <summary>
            /// Names of wsdl:binding operations to strip during export;
            /// RemoveOperationFromWsdlBinding matches against it by exact name.
            /// </summary>
            private List<string> unsupportedOperations = new List<string>();

            #region IEndpointBehavior Members
            /// <summary>
            /// Initializes a new instance of the <see cref="SolmerenStsEndpointBehavior"/> class.
            /// </summary>
            public SolmerenStsEndpointBehavior()
            {
                // Covers Cancel, Renew, Validate and every response name, in both sync and async
                // forms, for both trust versions; Issue and IssueAsync are the only request names
                // left out, so those binding operations survive export.
                unsupportedOperations.Add("TrustFeb2005CancelAsync");
                unsupportedOperations.Add("TrustFeb2005RenewAsync");
                unsupportedOperations.Add("TrustFeb2005ValidateAsync");
                unsupportedOperations.Add("TrustFeb2005CancelResponseAsync");
                unsupportedOperations.Add("TrustFeb2005IssueResponseAsync");
                unsupportedOperations.Add("TrustFeb2005RenewResponseAsync");
                unsupportedOperations.Add("TrustFeb2005ValidateResponseAsync");
                unsupportedOperations.Add("Trust13CancelAsync");
                unsupportedOperations.Add("Trust13RenewAsync");
                unsupportedOperations.Add("Trust13ValidateAsync");
                unsupportedOperations.Add("Trust13CancelResponseAsync");
                unsupportedOperations.Add("Trust13IssueResponseAsync");
                unsupportedOperations.Add("Trust13RenewResponseAsync");
                unsupportedOperations.Add("Trust13ValidateResponseAsync");
                unsupportedOperations.Add("TrustFeb2005Cancel");
                unsupportedOperations.Add("TrustFeb2005Renew");
                unsupportedOperations.Add("TrustFeb2005Validate");
                unsupportedOperations.Add("TrustFeb2005CancelResponse");
                unsupportedOperations.Add("TrustFeb2005IssueResponse");
                unsupportedOperations.Add("TrustFeb2005RenewResponse");
                unsupportedOperations.Add("TrustFeb2005ValidateResponse");
                unsupportedOperations.Add("Trust13Cancel");
                unsupportedOperations.Add("Trust13Renew");
                unsupportedOperations.Add("Trust13Validate");
                unsupportedOperations.Add("Trust13CancelResponse");
                unsupportedOperations.Add("Trust13IssueResponse");
                unsupportedOperations.Add("Trust13RenewResponse");
                unsupportedOperations.Add("Trust13ValidateResponse");
            }

            /// <summary>
            /// AddBindingParameters
            /// </summary>
            /// <param name="endpoint">endpoint</param>
            /// <param name="bindingParameters">bindingParameters</param>
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
                // do nothing here
            }

            /// <summary>
            /// ApplyClientBehavior
            /// </summary>
            /// <param name="endpoint">endpoint</param>
            /// <param name="clientRuntime">clientRuntime</param>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
            {
                // do nothing here
            }

            /// <summary>
            /// ApplyDispatchBehavior
            /// </summary>
            /// <param name="endpoint">endpoint</param>
            /// <param name="endpointDispatcher">endpointDispatcher</param>
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
            {
                // do nothing here
            }

            /// <summary>
            /// Validate
            /// </summary>
            /// <param name="endpoint">endpoint</param>
            public virtual void Validate(ServiceEndpoint endpoint)
            {
                // do nothing here
            }
            #endregion

            #region IWsdlExportExtension Members
            /// <summary>
            /// ExportContract
            /// </summary>
            /// <param name="exporter">exporter</param>
            /// <param name="context">context</param>
            public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
            {
                // do nothing here
            }

            /// <summary>
            /// ExportEndpoint
            /// </summary>
            /// <param name="exporter">exporter</param>
            /// <param name="context">context</param>
            public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
            {
                // The port-type and message cleanup works on the whole service description that
                // contains this endpoint's port.
                ServiceDescription desc = context.WsdlPort.Service.ServiceDescription;
                // Items are gathered into lists first and removed afterwards because changing a
                // collection while foreach enumerates it throws.
                List<Operation> operationsToRemove = new List<Operation>();
                List<Message> messagesToRemove = new List<Message>();
                foreach (PortType portType in desc.PortTypes)
                {
                    foreach (Operation op in portType.Operations)
                    {
                        // For example, in port type "IWSTrust13Sync" only "Trust13Issue" passes,
                        // so "Trust13Cancel", "Trust13Renew" and "Trust13Validate" are queued; a
                        // port type with any other name loses all its operations.
                        if (!IsOperationSupported(portType.Name, op.Name))
                        {
                            operationsToRemove.Add(op);
                            foreach (Message msg in desc.Messages)
                            {
                                // A message is queued when its name equals the input or output
                                // message name of the dropped operation, so both its request and
                                // reply messages go.
                                if (StringComparer.Ordinal.Equals(msg.Name, op.Messages.Input.Message.Name))
                                {
                                    messagesToRemove.Add(msg);
                                }
                                else if (StringComparer.Ordinal.Equals(msg.Name, op.Messages.Output.Message.Name))
                                {
                                    messagesToRemove.Add(msg);
                                }
                            }
                        }
                    }

                    // Removal waits until the operations of this port type have been enumerated.
                    foreach (Operation op in operationsToRemove)
                    {
                        portType.Operations.Remove(op);
                    }
                }
                // Messages are removed only after every port type has been scanned.
                foreach (Message msg in messagesToRemove)
                {
                    desc.Messages.Remove(msg);
                }
                // The port types are pruned by IsOperationSupported, while the binding is pruned
                // through the separate unsupportedOperations name list.
                RemoveOperationFromWsdlBinding(context);
            }
            #endregion

            #region Private Methods
            /// <summary>
            /// Uses ordinal, case-sensitive comparison and keeps exactly one operation per
            /// recognised port type name; any other port type name returns false.
            /// </summary>
            private static bool IsOperationSupported(string serviceContract, string operation)
            {
                Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(serviceContract), "serviceContract");
                Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(operation), "operation");

                // WS-Trust Security Token Service - 1.0
                if (StringComparer.Ordinal.Equals(serviceContract, "IWSTrustFeb2005Async"))
                {
                    return StringComparer.Ordinal.Equals(operation, "TrustFeb2005IssueAsync");
                }

                // WS-Trust Security Token Service - 1.3
                if (StringComparer.Ordinal.Equals(serviceContract, "IWSTrust13Async"))
                {
                    return StringComparer.Ordinal.Equals(operation, "Trust13IssueAsync");
                }

                // WS-Trust Security Token Service - 1.0
                if (StringComparer.Ordinal.Equals(serviceContract, "IWSTrustFeb2005Sync"))
                {
                    return StringComparer.Ordinal.Equals(operation, "TrustFeb2005Issue");
                }

                // WS-Trust Security Token Service - 1.3
                if (StringComparer.Ordinal.Equals(serviceContract, "IWSTrust13Sync"))
                {
                    return StringComparer.Ordinal.Equals(operation, "Trust13Issue");
                }

                return false;
            }

            /// <summary>
            /// Follows the operation's request and reply PolicyReference URIs to the matching
            /// top-level Policy elements in the service description and removes those elements.
            /// </summary>
            private static void RemoveOperationPolicyFromWsdl(WsdlEndpointConversionContext context, OperationBinding operationBinding)
            {
                Contract.Requires<ArgumentNullException>(context != null, "context");
                Contract.Requires<ArgumentNullException>(operationBinding != null, "operationBinding");

                // Get the policies at the Operation level
                string requestPolicy = null;
                // Only the first PolicyReference in the WS-Policy 2004/09 namespace is used; if
                // there is none, requestPolicy stays null and no request policy is removed.
                foreach (object o in operationBinding.Input.Extensions)
                {
                    XmlElement el = o as XmlElement;
                    if (el != null && el.LocalName == "PolicyReference" && el.NamespaceURI == "http://schemas.xmlsoap.org/ws/2004/09/policy")
                    {
                        requestPolicy = el.GetAttribute("URI");
                        break;
                    }
                }

                string replyPolicy = null;
                foreach (object o in operationBinding.Output.Extensions)
                {
                    XmlElement el = o as XmlElement;
                    if (el != null && el.LocalName == "PolicyReference" && el.NamespaceURI == "http://schemas.xmlsoap.org/ws/2004/09/policy")
                    {
                        replyPolicy = el.GetAttribute("URI");
                        break;
                    }
                }

                // Iterate over the service policies to find the ones matching the operation policies
                object requestPolicyToken = null;
                object replyPolicyToken = null;
                foreach (object o in context.WsdlBinding.ServiceDescription.Extensions)
                {
                    XmlElement el = o as XmlElement;
                    if (el != null && el.LocalName == "Policy" && el.NamespaceURI == "http://schemas.xmlsoap.org/ws/2004/09/policy")
                    {
                        // Policies are identified by their wsu:Id attribute; a Policy element
                        // without one is ignored.
                        string id = el.GetAttribute("Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                        if (!string.IsNullOrEmpty(id))
                        {
                            // Substring(1) drops the leading '#' of the reference, so "#P1"
                            // matches a Policy with Id "P1"; because of the else-if, one Policy
                            // element is matched at most once, and the request match is tried
                            // first.
                            if (requestPolicyToken == null && requestPolicy != null && requestPolicy.Substring(1) == id)
                            {
                                requestPolicyToken = o;
                            }
                            else if (replyPolicyToken == null && replyPolicy != null && replyPolicy.Substring(1) == id)
                            {
                                replyPolicyToken = o;
                            }
                        }
                    }
                }

                // Remove the policies
                if (requestPolicyToken != null)
                {
                    // Removal is deferred until the enumeration of Extensions has finished.
                    context.WsdlBinding.ServiceDescription.Extensions.Remove(requestPolicyToken);
                }
                if (replyPolicyToken != null)
                {
                    context.WsdlBinding.ServiceDescription.Extensions.Remove(replyPolicyToken);
                }
            }

            /// <summary>
            /// Removes every binding operation whose name appears in unsupportedOperations, then
            /// removes that operation's request and reply policies.
            /// </summary>
            private void RemoveOperationFromWsdlBinding(WsdlEndpointConversionContext context)
            {
                Contract.Requires<ArgumentNullException>(context != null, "context");

                List<OperationBinding> operationsToRemove = new List<OperationBinding>();
                foreach (OperationBinding operation in context.WsdlBinding.Operations)
                {
                    if (unsupportedOperations.Contains(operation.Name))
                    {
                        operationsToRemove.Add(operation);
                    }
                }

                foreach (OperationBinding operation in operationsToRemove)
                {
                    context.WsdlBinding.Operations.Remove(operation);
                    // The removed OperationBinding object still carries its Input and Output
                    // extensions, so its policy references can be read after it has left the
                    // collection.
                    RemoveOperationPolicyFromWsdl(context, operation);
                }
            }
            #endregion
        }

        /// <summary>
        /// The common signature of the five Create methods, which lets
        /// authenticationElementHandlers store any of them under a mode name.
        /// </summary>
        private delegate void AuthenticationElementHandler(ServiceHost host, EndpointElement endpoint, TrustVersion trustVersion, SecurityMode securityMode);
    }
}
