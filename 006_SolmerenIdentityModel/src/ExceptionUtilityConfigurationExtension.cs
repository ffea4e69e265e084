namespace Solmeren.IdentityModel
{
    using System;
    using System.Configuration;
    using Diagnostic;

    /// <summary>
    /// Extensions to the ExceptionUtility class.
    /// </summary>
    internal static class ExceptionUtilityConfigurationExtension
    {
        /// <summary>
        /// A helper to report an ConfigurationErrorsException
        /// This is needed since this type does not have a public constructor that works for diagnostics
        /// </summary>
        /// <param name="exceptionUtil">The exception utility responsible for the given exception.</param>
        /// <param name="configElement">ConfigurationElement with the error</param>
        /// <param name="propertyName">Exception from processing this configuration property</param>
        /// <param name="innerException">The exception from trying to set the given value.</param>
        /// <returns>An ArgumentException</returns>
        public static Exception ThrowHelperConfigurationError(this ExceptionUtility exceptionUtil, ConfigurationElement configElement, string propertyName, Exception innerException)
        {
            // Checked first, because every later check needs exceptionUtil to raise its error.
            RuntimeFailureMethods.Requires<ArgumentNullException>(exceptionUtil != null, null, "exceptionUtil != null");
            // innerException is required because its Message goes into the final error text.
            if (innerException == null)
            {
                throw exceptionUtil.ThrowHelperArgumentNull("innerException");
            }

            if (configElement == null)
            {
                throw exceptionUtil.ThrowHelperArgumentNull("configElement");
            }

            if (propertyName == null)
            {
                throw exceptionUtil.ThrowHelperArgumentNull("propertyName");
            }

            // These checks run in this order so that Properties[propertyName] is known to be
            // non-null before its Source and LineNumber are read.
            if (configElement.ElementInformation == null)
            {
                throw exceptionUtil.ThrowHelperArgument("configElement", SR.ID0010Format(configElement.ElementInformation));
            }

            if (configElement.ElementInformation.Properties == null)
            {
                throw exceptionUtil.ThrowHelperArgument("configElement", SR.ID0010Format(configElement.ElementInformation.Properties));
            }

            if (configElement.ElementInformation.Properties[propertyName] == null)
            {
                throw exceptionUtil.ThrowHelperArgument("configElement", SR.ID0011Format(configElement.ElementInformation.Properties, propertyName));
            }

            // Source and LineNumber point the error at the config file and line where the property
            // was set. The exception is returned so callers can write "throw
            // exceptionUtil.ThrowHelperConfigurationError(...)".
            Exception retval = exceptionUtil.ThrowHelperError(new ConfigurationErrorsException(
                                                                    SR.ID1012Format(
                                                                        (string)propertyName,
                                                                        innerException.Message),
                                                                    innerException,
                                                                    configElement.ElementInformation.Properties[propertyName].Source,
                                                                    configElement.ElementInformation.Properties[propertyName].LineNumber));
            return retval;
        }
    }
}
