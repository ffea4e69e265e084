// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): WSTrustSerializationContext, WSTrustSerializationException.
namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.IdentityModel.Selectors;
    using System.Runtime.Serialization;
    using System.ServiceModel.Security;
    using Microsoft.IdentityModel.Tokens;

    public class WSTrustSerializationContext
    {
        public WSTrustSerializationContext()
            : this(SecurityTokenHandlerCollectionManager.CreateDefaultSecurityTokenHandlerCollectionManager())
        {
        }

        public WSTrustSerializationContext(SecurityTokenHandlerCollectionManager securityTokenHandlerCollectionManager)
            : this(securityTokenHandlerCollectionManager, EmptySecurityTokenResolver.Instance, EmptySecurityTokenResolver.Instance)
        {
        }

        public WSTrustSerializationContext(SecurityTokenHandlerCollectionManager securityTokenHandlerCollectionManager, SecurityTokenResolver securityTokenResolver, SecurityTokenResolver useKeyTokenResolver)
        {
            if (securityTokenHandlerCollectionManager == null) throw new ArgumentNullException("securityTokenHandlerCollectionManager");
            this.SecurityTokenHandlerCollectionManager = securityTokenHandlerCollectionManager;
            this.TokenResolver = securityTokenResolver;
            this.UseKeyTokenResolver = useKeyTokenResolver;
        }

        public SecurityTokenHandlerCollectionManager SecurityTokenHandlerCollectionManager { get; set; }
        public SecurityTokenResolver TokenResolver { get; set; }
        public SecurityTokenResolver UseKeyTokenResolver { get; set; }

        /// <summary>The default-usage handlers of the manager.</summary>
        public SecurityTokenHandlerCollection SecurityTokenHandlers
        {
            get
            {
                SecurityTokenHandlerCollection c;
                return this.SecurityTokenHandlerCollectionManager.TryGetValue(SecurityTokenHandlerCollectionManager.Usage.Default, out c) ? c : null;
            }
        }

        /// <summary>Key identifiers are read and written with the WS-Security 1.1 / WS-Trust 1.3 token serializer.</summary>
        public System.IdentityModel.Selectors.SecurityTokenSerializer SecurityTokenSerializer
        {
            get { return WSSecurityTokenSerializer.DefaultInstance; }
        }
    }

    [Serializable]
    public class WSTrustSerializationException : Exception
    {
        public WSTrustSerializationException() { }
        public WSTrustSerializationException(string message) : base(message) { }
        public WSTrustSerializationException(string message, Exception innerException) : base(message, innerException) { }
        protected WSTrustSerializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
