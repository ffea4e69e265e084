using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Solmeren.IdentityModel.Tokens.SimpleWebToken
{
    /// <summary>
    /// Parameter names and token-type identifiers shared by the simple web token classes.
    /// </summary>
    [ExcludeFromCodeCoverage]
    class SimpleWebTokenConstants
    {
        /// <summary>
        /// Specifies the default claim value delimiter as ','.
        /// </summary>
        public const char DefaultCompoundClaimDelimiter = ',';

        /// <summary>
        /// Specifies the parameter separator character as '&amp;'.
        /// </summary>
        public const char ParameterSeparator = '&';

        /// <summary>
        /// Specifies the audience list parameter named Audience.
        /// </summary>
        public const string Audience = "Audience";

        /// <summary>
        /// Specifies the issuer name parameter named Issuer.
        /// </summary>
        public const string Issuer = "Issuer";

        /// <summary>
        /// Specifies the token expiry time in seconds since January 1st, 1970 named ExpiresOn.
        /// </summary>
        public const string ExpiresOn = "ExpiresOn";

        /// <summary>
        /// Specifies the HMACSHA256 signature generated using the issuer secret.
        /// </summary>
        public const string Digest256 = "HMACSHA256";

        /// <summary>
        /// Gets a string representation of the <see cref="TokenType"/>: http://schemas.xmlsoap.org/ws/2009/11/swt-token-profile-1.0
        /// </summary>
        public static string TokenType
        {
            // This value is also the first entry of TokenTypes, so the two must stay in step.
            get { return "http://schemas.xmlsoap.org/ws/2009/11/swt-token-profile-1.0"; }
        }

        /// <summary>
        /// Token types indicating that the token is a Simple Web Token
        /// </summary>   
        internal static string[] TokenTypes = new string[] { "http://schemas.xmlsoap.org/ws/2009/11/swt-token-profile-1.0", "http://schemas.microsoft.com/ws/2010/07/identitymodel/tokens/SWT", "SWT" };

        /// <summary>
        /// Verifies whether a given token type string indicates that the token is a Simple Web Token
        /// </summary>
        /// <param name="tokenType">token type string</param>
        /// <returns>true, if the token type indicates that the token is a SWT type, otherwise false</returns>
        public static bool IsSimpleWebTokenType(string tokenType)
        {
            // Matching is exact and case-sensitive, so "swt" is not recognized. A null tokenType
            // returns false.
            return TokenTypes.Any(s => s.Equals(tokenType, StringComparison.Ordinal));
        }
    }
}
