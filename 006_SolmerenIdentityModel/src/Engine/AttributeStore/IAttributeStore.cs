using System;
using System.Collections.Generic;

namespace Solmeren.IdentityModel.Engine.AttributeStore
{
    /// <summary>
    /// Used by security token services to resolve additional attributes when generating a token.
    /// </summary>
    public interface IAttributeStore
    {
        /// <summary>
        /// Configures the implementation's settings, essentially every (key, value) pair from
        /// the configuration file is passed in as the configuration dictionary.
        /// </summary>
        /// <param name="config">Configuration from the configuration file</param>
        void Initialize(IDictionary<string, string> config);

        /// <summary>
        /// Initiates an asynchronous call to give the parameter of the particular attribute store implementation.
        /// For example, this could figure out which attributes are returned for a user or a group depending on user's role.
        /// </summary>
        /// <param name="query">Query to be executed.</param>
        /// <param name="parameters">Array of parameters the query is applied to.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate that references the method to invoke when the operation completes.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous read, which could still be pending.</returns>
        IAsyncResult BeginExecuteQuery(string query, string[] parameters, AsyncCallback callback, object state);

        /// <summary>
        /// Processes asynchronous calls to give claim parameter of a particular claim to process according to the defined algorithm.
        /// </summary>
        /// <param name="result">The reference to the pending asynchronous request to finish.</param>
        /// <returns>Array of result which for instance could be an updated claim parameter.</returns>
        string[][] EndExecuteQuery(IAsyncResult result);
    }
}
