/*
 * Holds security token service configurations keyed by service name in a single dictionary, with
 * lookup, add-or-replace, a count and a key check. Keys use the dictionary's default
 * case-sensitive string comparison.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    #region using directives
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.ServiceModel;
    using Microsoft.IdentityModel.SecurityTokenService;
    using Microsoft.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Configuration;
    #endregion

    public class SolmerenSecurityTokenServiceConfigurationManager
    {
        public IEnumerable<SolmerenSecurityTokenServiceConfiguration> SecurityTokenServiceConfigurations
        {
            get 
            {
                Contract.Ensures(Contract.Result<IEnumerable<SolmerenSecurityTokenServiceConfiguration>>() != null);

                // Returns the dictionary's live value collection, so later additions made through
                // the indexer show up in it.
                return this.collections.Values; 
            }
        }

        public SolmerenSecurityTokenServiceConfiguration this[string serviceName]
        {
            get 
            {
                if (serviceName == null) throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("serviceName");
                Contract.Ensures(Contract.Result<SolmerenSecurityTokenServiceConfiguration>() != null);
                
                // A missing name throws KeyNotFoundException from the dictionary instead of
                // returning null, so callers that are unsure should call ContainsKey first.
                SolmerenSecurityTokenServiceConfiguration value = this.collections[serviceName];

                return value; 
            
            }
            set
            {
                if (serviceName == null) throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull("serviceName");

                // Adds a new entry or replaces the existing one under the same name; a null value
                // is stored as is.
                this.collections[serviceName] = value;

            }
        }

        public int Count
        {
            get { return this.collections.Count; }
        }

        private readonly Dictionary<string, SolmerenSecurityTokenServiceConfiguration> collections = new Dictionary<string, SolmerenSecurityTokenServiceConfiguration>();

        public bool ContainsKey( string serviceName )
        {
            // A null name throws ArgumentNullException from the dictionary.
            return this.collections.ContainsKey( serviceName );
        }
    }
}
