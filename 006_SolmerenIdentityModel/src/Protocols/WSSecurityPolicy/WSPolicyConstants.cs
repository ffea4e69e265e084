/*
 * Holds the namespace URIs, the prefix, and element and attribute names for two WS-Policy versions
 * as compile-time constants, which callers read through the type names. Only the older namespace
 * defines element and attribute names here.
 */
using System.Diagnostics.CodeAnalysis;

namespace Solmeren.IdentityModel.Protocols.WSSecurityPolicy
{
    [SuppressMessage(FxCop.Category.Naming, FxCop.Rule.TypeNamesMustBeginWithUpperCaseLetter, Justification = "By Design")]
    [SuppressMessage(FxCop.Category.Naming, FxCop.Rule.TypesMustBeMatchedWithTypeRules)]
    [ExcludeFromCodeCoverage]
    internal sealed class WSPolicy15Constants
    {
        public const string NamespaceURI = "http://www.w3.org/ns/ws-policy";
        public const string Prefix = "wsp";

        /// <summary>
        /// The constructor is private so the class cannot be instantiated, and every holder class
        /// below does the same.
        /// </summary>
        private WSPolicy15Constants() { }
    }

    [SuppressMessage(FxCop.Category.Naming, FxCop.Rule.TypeNamesMustBeginWithUpperCaseLetter, Justification = "By Design")]
    [SuppressMessage(FxCop.Category.Naming, FxCop.Rule.TypesMustBeMatchedWithTypeRules)]
    [ExcludeFromCodeCoverage]
    internal sealed class WSPolicy12Constants
    {
        public const string NamespaceURI = @"http://schemas.xmlsoap.org/ws/2004/09/policy";
        /// <summary>
        /// This is the same prefix as the newer version, so the prefix alone does not tell the two
        /// namespaces apart.
        /// </summary>
        public const string Prefix = "wsp";

        public sealed class ElementNames
        {
            public const string Policy = "Policy";
            public const string PolicyReference = "PolicyReference";
            public const string AppliesTo = "AppliesTo";

            private ElementNames() { }
        }

        public sealed class AttributeNames
        {
            /// <summary>
            /// XML names are case-sensitive, so this value must stay upper case to match.
            /// </summary>
            public const string URI = "URI";

            private AttributeNames() { }
        }

        private WSPolicy12Constants() { }
    }
}
