/*
 * Holds the assembly's message texts, each starting with its own id. Messages with no variable
 * part are constant strings. Messages that need values are methods with a Format suffix, and each
 * one passes its arguments to one private helper that fills the placeholders by position. The
 * argument types are object, so any value can be passed and its string form is inserted.
 */
namespace Solmeren.IdentityModel
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Message texts of the assembly, by message id. An id ending in "Format" fills in its
    /// arguments.
    /// </summary>
    internal static class SR
    {
        /// <summary>
        /// These constants hold no braces, so a caller can pass one to string.Format without the
        /// text being changed or raising an error.
        /// </summary>
        internal const string ID0001 = "ID0001: The claims provider type must derive from ClaimsProviderBase.";
        internal const string ID0002 = "ID0002: No claims provider type is configured.";
        internal const string ID0004 = "ID0004: The security token service configuration is missing or is not a SolmerenSecurityTokenServiceConfiguration.";
        internal const string ID0102 = "ID0102: The encryption key must be a symmetric key.";
        internal const string ID0103 = "ID0103: The EncryptedKey element must give an encrypted key identifier clause.";
        internal const string ID1013 = "ID1013: No default service element is configured to read the federation properties from.";
        internal const string ID1016 = "ID1016: The handler configuration has no ServiceTokenResolver; encrypted tokens cannot be decrypted.";
        internal const string ID1018 = "ID1018: The handler belongs to no SecurityTokenHandlerCollection; the inner token cannot be written.";
        internal const string ID3001 = "ID3001: The attribute store query must not be null.";
        internal const string ID3005 = "ID3005: The attribute store query yields an empty attribute name.";
        internal const string ID3006 = "ID3006: The attribute store query needs at least two parameters: the user name and one attribute.";
        internal const string ID4002 = "ID4002: The request could not be processed.";
        internal const string ID4004 = "ID4004: The SAML2 request must name its Issuer.";
        internal const string ID4006 = "ID4006: The Issuer of a SAML2 request must not have NameQualifier, SPNameQualifier or SPProvidedID.";
        internal const string ID4007 = "ID4007: The Subject of a SAML2 authentication request must not hold SubjectConfirmation elements.";

        /// <summary>
        /// Worked example: ID0003Format("Foo", "Bar") returns "ID0003: The type 'Foo' does not
        /// derive from 'Bar'.".
        /// </summary>
        internal static string ID0003Format(object arg0, object arg1)
        {
            return Format("ID0003: The type '{0}' does not derive from '{1}'.", arg0, arg1);
        }

        internal static string ID0010Format(object arg0)
        {
            return Format("ID0010: The configuration element information is not available: '{0}'.", arg0);
        }

        internal static string ID0011Format(object arg0, object arg1)
        {
            return Format("ID0011: The configuration properties '{0}' hold no property named '{1}'.", arg0, arg1);
        }

        /// <summary>
        /// The key identifier is turned into text by string.Format, so the message shows that
        /// object's ToString result.
        /// </summary>
        internal static string ID0101Format(object arg0)
        {
            return Format("ID0101: No decryption key could be resolved for the key identifier '{0}'.", arg0);
        }

        internal static string ID1006Format(object arg0)
        {
            return Format("ID1006: The '{0}' element may hold only one child element.", arg0);
        }

        internal static string ID1007Format(object arg0, object arg1)
        {
            return Format("ID1007: The element '{0}' is not expected here; expected '{1}'.", arg0, arg1);
        }

        internal static string ID1008Format(object arg0, object arg1)
        {
            return Format("ID1008: The element '{0}' lacks the required attribute '{1}'.", arg0, arg1);
        }

        internal static string ID1009Format(object arg0)
        {
            return Format("ID1009: The type '{0}' could not be loaded.", arg0);
        }

        /// <summary>
        /// The text ends with argument 1 as given, so the argument supplies its own closing
        /// punctuation.
        /// </summary>
        internal static string ID1012Format(object arg0, object arg1)
        {
            return Format("ID1012: The configuration property '{0}' is not valid: {1}", arg0, arg1);
        }

        internal static string ID1014Format(object arg0)
        {
            return Format("ID1014: The property '{0}' does not exist.", arg0);
        }

        internal static string ID1015Format(object arg0)
        {
            return Format("ID1015: The '{0}' address must use https.", arg0);
        }

        /// <summary>
        /// Arguments 0 and 1 are the element's local name and its namespace, in that order, as the
        /// text expects.
        /// </summary>
        internal static string ID1017Format(object arg0, object arg1)
        {
            return Format("ID1017: No security token handler can read the decrypted element '{0}' in namespace '{1}'.", arg0, arg1);
        }

        internal static string ID1019Format(object arg0)
        {
            return Format("ID1019: No security token handler is registered for the token type '{0}'.", arg0);
        }

        internal static string ID2002Format(object arg0)
        {
            return Format("ID2002: WS-Trust messages of type '{0}' cannot be written.", arg0);
        }

        internal static string ID2005Format(object arg0, object arg1)
        {
            return Format("ID2005: The element '{0}' in namespace '{1}' must not be empty.", arg0, arg1);
        }

        /// <summary>
        /// A null argument is written as an empty string. For example, ID2006Format(null) gives
        /// "ID2006: The required attribute '' is missing.".
        /// </summary>
        internal static string ID2006Format(object arg0)
        {
            return Format("ID2006: The required attribute '{0}' is missing.", arg0);
        }

        /// <summary>
        /// This is the only method with four arguments. Their order, expected name and namespace
        /// followed by found name and namespace, must match the placeholders {0} to {3}.
        /// </summary>
        internal static string ID2008Format(object arg0, object arg1, object arg2, object arg3)
        {
            return Format("ID2008: Expected the element '{0}' in namespace '{1}' but found '{2}' in namespace '{3}'.", arg0, arg1, arg2, arg3);
        }

        internal static string ID2010Format(object arg0, object arg1)
        {
            return Format("ID2010: The element '{0}' in namespace '{1}' is not recognized.", arg0, arg1);
        }

        internal static string ID2021Format(object arg0)
        {
            return Format("ID2021: The required element '{0}' is missing.", arg0);
        }

        internal static string ID2024Format(object arg0, object arg1)
        {
            return Format("ID2024: The message of type '{0}' is not the expected '{1}'.", arg0, arg1);
        }

        /// <summary>
        /// Placeholder {1} is the second argument and is not quoted in the text, so the argument
        /// itself is shown exactly as given.
        /// </summary>
        internal static string ID3002Format(object arg0, object arg1)
        {
            return Format("ID3002: The attribute store query '{0}' holds the quoted placeholder {1}; placeholders must not be quoted.", arg0, arg1);
        }

        internal static string ID3003Format(object arg0)
        {
            return Format("ID3003: The attribute store query parameter '{0}' is null or holds a ';'.", arg0);
        }

        /// <summary>
        /// Argument 1 is a count. CurrentCulture formats it, so its digits follow the user's
        /// locale.
        /// </summary>
        internal static string ID3004Format(object arg0, object arg1)
        {
            return Format("ID3004: The attribute store query '{0}' does not fit the {1} parameters given.", arg0, arg1);
        }

        internal static string ID4003Format(object arg0)
        {
            return Format("ID4003: The SAML2 element '{0}' is not supported.", arg0);
        }

        internal static string ID4005Format(object arg0, object arg1)
        {
            return Format("ID4005: The Issuer name identifier format must be '{0}', not '{1}'.", arg0, arg1);
        }

        /// <summary>
        /// Uses the current culture, so numbers and dates in the arguments follow the user's
        /// locale. Every placeholder index in this class is below its method's argument count, so
        /// string.Format does not throw FormatException for a missing argument.
        /// </summary>
        static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
