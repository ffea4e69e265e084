namespace Solmeren.IdentityModel.Engine.AttributeStore {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Configuration.Provider;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.Web.Profile;

    using Solmeren.IdentityModel.Threading;

    /// <summary>
    /// Defines a ASP.NET profile provider attribute store.
    /// </summary>
    public class ProfileProviderAttributeStore : IAttributeStore {
        #region Fields

        /// <summary>
        /// Holds the ASP.NET ProfileProvider from which to retrieve data.
        /// </summary>
        private ProfileProvider provider;

        #endregion 

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileProviderAttributeStore"/> class.
        /// Reserved for use by out-of-proc ASMX infrastructure (e.g. webconfig serializer).      
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Default constructor delegates to ('this').")]
        public ProfileProviderAttributeStore() : this((string)null) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileProviderAttributeStore" /> class.
        /// </summary>
        /// <param name="providerName">Name of the ASP.NET profile provider.</param>
        /// <exception cref="AttributeStoreConfigurationException">Throws this exception when the ASP.NET profile provider cannot 
        /// of found or not set.</exception>
        public ProfileProviderAttributeStore(string providerName) {
            // The provider is resolved when the store is constructed, so a missing provider fails
            // immediately rather than on the first query.
            try {
                if(!string.IsNullOrEmpty(providerName)) {
                    this.provider = ProfileManager.Providers[providerName];
                } else {
                    // A null or empty name selects the default profile provider.
                    this.provider = ProfileManager.Provider;
                }
            } catch(ProviderException ex) {
                throw new AttributeStoreConfigurationException("Can't get Profile Provider", ex);
            }

            // The Providers indexer returns null for an unknown name instead of throwing, so that
            // case needs its own check.
            if(this.provider == null) {
                throw new AttributeStoreConfigurationException("Can't get Profile Provider");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileProviderAttributeStore" /> class.
        /// </summary>
        /// <param name="provider">The ASP.NET profile provider.</param>
        /// <exception cref="ArgumentNullException">Throws this exception when the passed in profile provider is null.</exception>
        public ProfileProviderAttributeStore(ProfileProvider provider) {
            Contract.Requires<ArgumentNullException>(provider != null, "provider != null");
            this.provider = provider;
        }

        #endregion //Constructors

        #region IAttributeStore Methods

        /// <summary>
        /// Initializes the provider by accepting configuration information.
        /// </summary>
        /// <pram name="config">The config Dictionary.</pram>
        [ContractVerification(false)]
        public void Initialize(IDictionary<string, string> config) {
            Contract.Requires<ArgumentNullException>(config != null, "config != null");
            // This re-resolves the provider from configuration and replaces whatever the
            // constructor chose.
            try {
                if(config.ContainsKey("Name")) {
                    this.provider = ProfileManager.Providers[config["Name"]];
                } else {
                    this.provider = ProfileManager.Provider;
                }
            } catch(ProviderException ex) {
                throw new AttributeStoreConfigurationException("Can't get Profile Provider", ex);
            }

            if(this.provider == null) {
                throw new AttributeStoreConfigurationException("Can't get Profile Provider");
            }
        }

        /// <summary>
        /// Begins the query to the attribute store.
        /// </summary>
        /// <param name="query">The query string.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The asynchronous operation handle.
        /// </returns>
        public IAsyncResult BeginExecuteQuery(string query, string[] parameters, AsyncCallback callback, object state) {
            Contract.Requires<ArgumentNullException>(parameters != null, "parameters != null");
            // At least the user name and one property name are required.
            Contract.Requires<ArgumentException>(parameters.Length >= 2, "parameters.Length >= 2");
            string[] propertyNames;
            string userName;

            ParseQueryString(query, parameters, out propertyNames, out userName);

            SettingsContext settingsContext = new SettingsContext();
            // The profile provider identifies the user through the "UserName" entry in the
            // settings context.
            settingsContext.Add("UserName", userName);

            SettingsPropertyCollection properties = new SettingsPropertyCollection();
            // Create a SettingsProperty for each requested property.
            foreach(string propertyName in propertyNames) {
                // Every property is requested as a string, with serialize-as-string and a null
                // default value.
                properties.Add(
                    new SettingsProperty(
                        propertyName,
                        typeof(string),
                        provider,
                        true,
                        null,
                        SettingsSerializeAs.String,
                        null,
                        true,
                        false));
            }

            // Get the values for the properties.
            SettingsPropertyValueCollection values = this.provider.GetPropertyValues(settingsContext, properties);

            var results = new List<String[]>();

            // Only return found values.
            foreach(string propertyName in propertyNames) {
                SettingsPropertyValue value = values[propertyName];
                if(value != null) {
                    object currentValue = value.PropertyValue;
                    // A property that exists but has a null value becomes a one-element array
                    // containing null. AttributeStore keeps it, since the array is non-empty.
                    var result = new String[] { currentValue != null ? currentValue.ToString() : null };
                    results.Add(result);
                }                
            }

            // The query runs synchronously, and the handle is already complete when it is
            // returned.
            IAsyncResult asyncResult = new TypedCompletedAsyncResult<String[][]>(results.ToArray(), callback, state);
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return asyncResult;
        }

        /// <summary>
        /// Ends the query operation.
        /// </summary>
        /// <param name="result">The asynchronous operation handle.</param>
        /// <returns>
        /// The object returned from the start of the query.
        /// </returns>
        public string[][] EndExecuteQuery(IAsyncResult result) {
            Contract.Requires<ArgumentNullException>(result != null, "result != null");
            string[][] queryResult = Microsoft.IdentityModel.Threading.TypedAsyncResult<String[][]>.End(result);
            ((Microsoft.IdentityModel.Threading.AsyncResult)result).Dispose();
            Contract.Ensures(Contract.Result<string[][]>() != null);
            return queryResult;
        }
        #endregion //IAttributeStore Methods

        #region Helper Functions

        /// <summary>
        /// Parses the query string and ensures it is valid.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="queryParameterValues">Query parameter values (username, role1, ... rolen).</param>
        /// <param name="attributes">Returns the name of the attribute store to query.</param>
        /// <param name="userName">The input user name for the query.</param>
        [ContractVerification(false)]
        private static void ParseQueryString(string query, string[] queryParameterValues, out string[] attributes, out string userName) {
            attributes = null;
            userName = null;

            // Check the parameter values
            if(queryParameterValues == null || queryParameterValues.Length < 2) {
                throw new AttributeStoreQueryFormatException(SR.ID3006);
            }

            foreach(string value in queryParameterValues) {
                if(value == null || value.Contains(";")) {
                    throw new AttributeStoreQueryFormatException(SR.ID3003Format(value));
                }
            }

            // The 1st item of the 'query' array is the UserName.
            userName = queryParameterValues[0];

            // The ASP.NET Profile Provider does not have a query mechanism, 
            // so claim values are assumed to be the name of the ASP.NET profile property to retrieve.
            if(string.IsNullOrEmpty(query)) {
                // Without a query, the parameters after the user name are used directly as
                // property names. For example, ["bob","City","Zip"] becomes ["City","Zip"].
                attributes = new string[queryParameterValues.Length - 1];
                for(int i = 1; i < queryParameterValues.Length; i++) {
                    attributes[i - 1] = queryParameterValues[i];
                }
            } else {
                try {
                    // The query is a composite format string filled from all the parameters, so
                    // {0} is the user name. For example, "{1};{2}" with ["bob","City","Zip"] gives
                    // "City;Zip".
                    query = string.Format(CultureInfo.InvariantCulture, query, queryParameterValues);
                } catch (FormatException ex) {
                    // A placeholder index beyond the number of parameters raises FormatException,
                    // which is reported here together with that count.
                    throw new AttributeStoreQueryFormatException(
                            SR.ID3004Format(query, queryParameterValues.Length), 
                            ex);
                }

                // The ';' check on the parameters above keeps a substituted value from adding
                // extra property names here.
                attributes = query.Split(new char[] { ';' });

                for(int i = 0; i < attributes.Length; i++) {
                    string item = attributes[i].Trim();
                    // Empty segments, for example from "City;;Zip" or a trailing ';', are rejected
                    // rather than skipped.
                    if(string.IsNullOrEmpty(item)) {
                        throw new AttributeStoreQueryFormatException(SR.ID3005);
                    }
                    attributes[i] = item;
                }
            }
        }

        #endregion //Helper Functions
    }
}
