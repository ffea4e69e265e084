using System;
using System.Linq;

namespace Solmeren.IdentityModel.Protocols.WSSecureConversation
{
    /// <summary>
    /// Token types of the session (SSO) token the issuer hands to itself: the security context
    /// token of WS-SecureConversation.
    /// </summary>
    internal static class SessionConstants
    {
        /// <summary>
        /// The token type requested for session tokens (WS-SecureConversation 1.3).
        /// </summary>
        public const string TokenType = "http://docs.oasis-open.org/ws-sx/ws-secureconversation/200512/sct";

        /// <summary>
        /// The WS-SecureConversation February 2005 token type.
        /// </summary>
        public const string TokenTypeFeb2005 = "http://schemas.xmlsoap.org/ws/2005/02/sc/sct";

        private static readonly string[] TokenTypes = new[] { TokenType, TokenTypeFeb2005 };

        /// <summary>
        /// Returns true for either session token type.
        /// </summary>
        public static bool IsSessionTokenType(string tokenType)
        {
            return tokenType != null && TokenTypes.Contains(tokenType, StringComparer.Ordinal);
        }
    }
}
