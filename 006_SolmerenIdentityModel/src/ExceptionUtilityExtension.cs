namespace Solmeren.IdentityModel
{
    using System;
    using System.Xml;
    using Diagnostic;

    /// <summary>
    /// Extensions to the ExceptionUtility class.
    /// </summary>
    internal static class ExceptionUtilityExtension
    {
        /// <summary>
        /// Create, trace and throw an InvalidOperationException
        /// </summary>
        /// <param name="exceptionUtil">The exception utility responsible for the given exception.</param>
        /// <param name="message">Additional information about the exception.</param>
        /// <returns>InvalidOperationException</returns>
        public static Exception ThrowHelperInvalidOperation(this ExceptionUtility exceptionUtil, string message)
        {
            // Extension methods can be called on a null receiver, so the receiver is checked here.
            // Without this check, a null receiver would fail with a NullReferenceException.
            RuntimeFailureMethods.Requires<ArgumentNullException>(exceptionUtil != null, null, "exceptionUtil != null");

            // The exception is returned rather than thrown here, so callers write "throw
            // exceptionUtil.ThrowHelperInvalidOperation(...)".
            Exception retval = exceptionUtil.ThrowHelperError(new InvalidOperationException(message));
            return retval;
        }

        /// <summary>
        /// Create, trace and throw an XmlException
        /// </summary>
        /// <param name="exceptionUtil">The exception utility responsible for the given exception.</param>
        /// <param name="reader">An XmlReader that can give position information for the exception.</param>
        /// <param name="message">Additional information about the exception.</param>
        /// <returns>An XmlException</returns>
        public static Exception ThrowHelperXml(this ExceptionUtility exceptionUtil, XmlReader reader, string message)
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>(exceptionUtil != null, null, "exceptionUtil != null");

            // Forwards to the full overload with no inner exception.
            Exception retval = exceptionUtil.ThrowHelperXml(
                reader,
                message,
                null);
            return retval;
        }

        /// <summary>
        /// Create, trace and throw an XmlException
        /// </summary>
        /// <param name="exceptionUtil">The exception utility responsible for the given exception.</param>
        /// <param name="reader">An XmlReader that can give position information for the exception.</param>
        /// <param name="message">Additional information about the exception.</param>
        /// <param name="innerException">The exception that triggers the given Exception</param>
        /// <returns>An XmlException</returns>
        public static Exception ThrowHelperXml(this ExceptionUtility exceptionUtil, XmlReader reader, string message, Exception innerException)
        {
            RuntimeFailureMethods.Requires<ArgumentNullException>(exceptionUtil != null, null, "exceptionUtil != null");

            // A null reader, or one without line information, makes "as" yield null. In that case
            // line 0 and position 0 are reported. For example, a reader stopped at line 12, column
            // 5 gives an XmlException carrying 12 and 5.
            IXmlLineInfo xmlLineInfo = reader as IXmlLineInfo;
            Exception retval = exceptionUtil.ThrowHelperError(new XmlException(
                message,
                innerException,
                xmlLineInfo != null ? xmlLineInfo.LineNumber : 0,
                xmlLineInfo != null ? xmlLineInfo.LinePosition : 0));
            return retval;
        }
    }
}
