namespace Solmeren.IdentityModel.Protocols.JavaScriptNotify
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Defines well known identifiers used in javascript notify messages
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Constants is not commented.")]
    [ExcludeFromCodeCoverage]
    public sealed class JavaScriptNotifyConstants
    {
        /// <summary>
        /// Prevents a default <see cref="JavaScriptNotifyConstants"/> instance of the <see cref="JavaScriptNotifyConstants"/> class from being created.
        /// </summary>
        private JavaScriptNotifyConstants()
        {   
        }

        /// <summary>
        /// Defines well known parameter names used in javascript notify GETs and POST-requests.
        /// </summary>
        public sealed class Parameters
        {
            /// <summary>
            /// The "appliesTo" parameter name
            /// </summary>
            public const string AppliesTo = "appliesTo";

            /// <summary>
            /// The "context" parameter name
            /// </summary>
            public const string Context = "context";

            /// <summary>
            /// The "created" parameter name
            /// </summary>
            public const string Created = "created";

            /// <summary>
            /// The "expires" parameter name
            /// </summary>
            public const string Expires = "expires";

            /// <summary>
            /// The "securityToken" parameter name
            /// </summary>
            public const string SecurityToken = "securityToken";

            /// <summary>
            /// The "tokenType" parameter name
            /// </summary>
            public const string TokenType = "tokenType";

            /// <summary>
            /// Prevents a default <see cref="Parameters"/> instance of the <see cref="Parameters"/> class from being created.
            /// </summary>
            private Parameters()
            {   
            }
        }
    }
}
