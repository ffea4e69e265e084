namespace Solmeren.IdentityModel.Engine.AttributeStore {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Web.Security;

    using Solmeren.IdentityModel.Threading;



    /// <summary>
    /// Defines a ASP.NET role provider attribute store.
    /// </summary>
    public class RoleProviderAttributeStore : IAttributeStore {
        #region Fields
        /// <summary>
        /// Holds the ASP.NET RoleProvider from which to retrieve data.
        /// </summary>
        private RoleProvider provider;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleProviderAttributeStore"/> class.
        /// </summary>
        /// <param name="provider">the role provider instance.</param>
        public RoleProviderAttributeStore(RoleProvider provider) {
            Contract.Requires<ArgumentNullException>(provider != null, "provider != null");
            this.provider = provider;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleProviderAttributeStore"/> class.
        /// Reserved for use by out-of-proc ASMX infrastructure (e.g. webconfig serializer).      
        /// </summary>
        private RoleProviderAttributeStore() {
        }

        #endregion //Constructors

        #region IAttributeStore Methods

        /// <summary>
        /// Initializes the provider by accepting configuration information.
        /// </summary>
        /// <pram name="config">The config Dictionary.</pram>
        public void Initialize(IDictionary<string, string> config) {
            Contract.Requires<ArgumentNullException>(config != null, "config != null");
            if(config.ContainsKey("Name")) {
                // An unknown name gives a null provider from the collection indexer. In that case
                // the failure surfaces later, on the first query.
                this.provider = Roles.Providers[config["Name"]];
            } else {
                this.provider = Roles.Provider;
            }
        }

        /// <summary>
        /// Begins the query to the attribute store.
        /// </summary>
        /// <param name="query">Command to execute.</param>
        /// <param name="parameters">Query parameters.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The asynchronous operation handle.
        /// </returns>
        /// <remarks> Query matches the userName against each role name and return Attribute names.</remarks>
        public IAsyncResult BeginExecuteQuery(string query, string[] parameters, AsyncCallback callback, object state) {
            Contract.Requires<ArgumentNullException>(parameters != null, "parameters != null");
            // The contract requires at least two parameters, even though ParseQueryString itself
            // accepts one.
            Contract.Requires<ArgumentException>(parameters.Length >= 2, "parameters.Length >= 2");
            string[] roleNames;
            string userName;

            // Only the user name from the parsed result is used. The claim parameters and the
            // query do not filter which roles are returned.
            ParseQueryString(query, parameters, out roleNames, out userName);
            List<String> result = new List<string>();

            // Every role is tested separately, so this makes one provider call per role defined in
            // the store.
            foreach(string roleName in this.provider.GetAllRoles()) {
                if(this.provider.IsUserInRole(userName, roleName)) {
                    result.Add(roleName);
                }
            }

            // All matching roles are returned as a single value array in slot 0. Because of this,
            // only the first claim type requested from this store receives values in
            // AttributeStore.
            IAsyncResult asyncResult = new TypedCompletedAsyncResult<String[][]>(new String[][] { result.ToArray() }, callback, state);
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
        /// <remarks>Return Attribute name.</remarks>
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
            // The out values are cleared first so that they are defined even when this method
            // throws.
            attributes = null;
            userName = null;

            // Check the parameter values
            if(queryParameterValues == null || queryParameterValues.Length < 1) {
                throw new AttributeStoreQueryFormatException(SR.ID3006);
            }

            foreach(string value in queryParameterValues) {
                // Values containing ';' are rejected, together with null values.
                if(value == null || value.Contains(";")) {
                    throw new AttributeStoreQueryFormatException(SR.ID3003Format(value));
                }
            }

            userName = queryParameterValues[0];
        }
        #endregion
    }
}
