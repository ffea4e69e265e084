namespace Solmeren.IdentityModel.Engine.AttributeStore {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Utility classes for implementing custom attribute store.
    /// </summary>
    internal static class AttributeStoreUtility {
        /// <summary>
        /// Gets the boolean <pram name="value"></pram> from the provided <pram name="config"></pram>.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <param name="defaultValue">if set to <c>true</c> [default value].</param>
        /// <returns>
        /// The parsed value, if the named value is found; otherwise, the defaultValue.
        /// </returns>
        [ContractVerification(false)]
        internal static bool GetBooleanValue(IDictionary<string, string> config, string valueName, bool defaultValue) {
            Contract.Requires<ArgumentNullException>(config != null, "config != null");
            Contract.Requires<ArgumentNullException>(valueName != null, "valueName != null");

            bool value;
            bool returnValue;

            // A missing key falls back to the default. A key that is present but has an unparsable
            // value throws instead of falling back.
            if(!config.ContainsKey(valueName)) {
                returnValue = defaultValue;
            } else {
                string valueString = config[valueName];
                // Boolean.TryParse accepts only "true" or "false", without regard to case, plus
                // surrounding whitespace. Values such as "1" or "yes" throw.
                if(!Boolean.TryParse(valueString, out value)) {
                    throw new AttributeStoreConfigurationException("ValueMustBeBoolean");
                }
                returnValue = value;
            }

            return returnValue;

        }

        /// <summary>
        /// Gets a numeric <pram name="value"></pram> from the provided <pram name="config"></pram>.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>
        /// The parsed value, if the named value is found; otherwise, the defaultValue.
        /// </returns>
        [ContractVerification(false)]
        internal static int GetIntValue(IDictionary<string, string> config, string valueName, int defaultValue) {
            Contract.Requires<ArgumentNullException>(config != null, "config != null");
            Contract.Requires<ArgumentNullException>(valueName != null, "valueName != null");

            int value;
            int returnValue;

            if(!config.ContainsKey(valueName)) {
                returnValue = defaultValue;
            } else {
                string valueString = config[valueName];
                // Text that is not an integer and negative numbers both fail with the same
                // message. Zero is allowed.
                if(!int.TryParse(valueString, out value)) {
                    throw new AttributeStoreConfigurationException("ValueMustBeNonNegativeInteger");
                }
                if(value < 0) {
                    throw new AttributeStoreConfigurationException("ValueMustBeNonNegativeInteger");
                }
                returnValue = value;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the connection string for the specified <pram name="valueName"></pram> from the provided <pram name="config"></pram>.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <returns>the connection string if <pram name="valueName"></pram> is present and names a configured, non-empty connection string;
        /// otherwise an <see cref="AttributeStoreConfigurationException"/> is thrown.</returns>
        internal static string GetConnectionString(IDictionary<string, string> config, string valueName) {
            Contract.Requires<ArgumentNullException>(config != null, "config != null");
            Contract.Requires<ArgumentNullException>(valueName != null, "valueName != null");

            string retVal = null;

            // There is no default here. The value is required, unlike in the bool and int getters.
            if(!config.ContainsKey(valueName)) {
                throw new AttributeStoreConfigurationException("ConnectionNameNotSpecified");
            }

            string connectionStringName = config[valueName];
            // The config value is the name of an entry in connectionStrings, not the connection
            // string itself.
            ConnectionStringSettings retrievedConnectionString = ConfigurationManager.ConnectionStrings[connectionStringName];
            if(retrievedConnectionString != null) {
                retVal = retrievedConnectionString.ConnectionString;
            }

            // This catches both an unknown name and an entry whose connection string is empty.
            if(String.IsNullOrEmpty(retVal)) {
                throw new AttributeStoreConfigurationException("ConnectionStringNotFound");
            }

            return retVal;
        }
    }
}
