using System.Diagnostics.CodeAnalysis;

namespace Solmeren.IdentityModel.Protocols.WSAddresing
{
    /// <summary>
    /// Defines the WS-Addressing constants.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class WSAddressing200408Constants
    {
        /// <summary>
        /// The WS-Addressing 1.0 Namespace.
        /// </summary>
        public const string NamespaceUri = "http://schemas.xmlsoap.org/ws/2004/08/addressing";

        /// <summary>
        /// The WS-Addressing default prefix.
        /// </summary>
        public const string Prefix = "wsa";

        /// <summary>
        /// Initializes a new instance of the <see cref="WSAddressing200408Constants"/> class.
        /// </summary>
        private WSAddressing200408Constants()
        {
        }

        /// <summary>
        /// The WS-Addressing Element Names.
        /// </summary>
        public sealed class ElementNames
        {
            /// <summary>
            /// The Address Element.
            /// </summary>
            public const string Address = "Address";

            /// <summary>
            /// The EndpointReference Element.
            /// </summary>
            public const string EndpointReference = "EndpointReference";

            /// <summary>
            /// The private constructor keeps this nested holder of element name constants from
            /// being instantiated.
            /// </summary>
            private ElementNames()
            {
            }
        }
    }
}
