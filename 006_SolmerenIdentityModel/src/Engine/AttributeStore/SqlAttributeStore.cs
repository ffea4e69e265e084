/*
 * Runs a SQL query template against SQL Server and returns the first column of each matching row.
 * Placeholders {0}, {1}, ... in the template become @p_0, @p_1, ... parameters bound to the
 * caller's values, and when union mode is on the template is repeated as a UNION ALL chain, one
 * branch for each value from index 1 up. Initialize reads the connection string, the default
 * template and the union flag. BeginExecuteQuery runs the command asynchronously through
 * OnQueryComplete when the connection string enables asynchronous processing, and otherwise runs
 * it at once and returns a completed result. EndExecuteQuery turns the rows into a jagged array.
 */
namespace Solmeren.IdentityModel.Engine.AttributeStore
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Microsoft.IdentityModel.Threading;

    public class SqlAttributeStore : IAttributeStore
    {
        SqlConnectionStringBuilder
        builder;
        /// <summary>
        /// Default template, used when a call passes a null or empty query.
        /// </summary>
        string
        query;
        bool
        useUnionQuery;

        public SqlAttributeStore(string connectionString)
        {
            builder = new SqlConnectionStringBuilder(connectionString);
        }

        SqlAttributeStore()
        {
        }

        /// <summary>
        /// Reads the keys "ConnectionString", "Query" and "Union", with Union defaulting to true.
        /// Reading config["Query"] through the indexer fails if that key is absent.
        /// </summary>
        public void Initialize(IDictionary<string, string> config)
        {
            Contract.Requires<ArgumentNullException>(config != null, "config");
            builder = new SqlConnectionStringBuilder(AttributeStoreUtility.GetConnectionString(config, "ConnectionString"));
            query = config["Query"];
            useUnionQuery = AttributeStoreUtility.GetBooleanValue(config, "Union", true);
        }

        public IAsyncResult BeginExecuteQuery(string query, string[] parameters, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(parameters != null, "parameters");
            // At least two values are required. In union mode the template's {1} is repeated for
            // each value from index 1 on, while {0} is shared by every branch.
            Contract.Requires<ArgumentException>(parameters.Length >= 2, "parameters");
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);

            string     queryString;
            string[] names;
            if (string.IsNullOrEmpty(query))
            {
                query  = this.query;
            }
            ParseQueryString( query, useUnionQuery, parameters, out names, out queryString);
            var connection     = new SqlConnection(builder.ToString());
            var command = new SqlCommand(queryString, connection);
            command.CommandType = CommandType.Text;
            if (names != null)
            {
                // Value i is bound to @p_i, matching the names made by ParseQueryString, even when
                // the template does not use that placeholder.
                for (int i = 0; i < parameters.Length; ++i)
                {
                    command.Parameters.Add(new SqlParameter(names[i], parameters[i]));
                }
            }
            // Asynchronous path: the connection is opened synchronously and the reader is started
            // with CloseConnection, so disposing the reader in OnQueryComplete also closes the
            // connection. The command and the pending result travel to the callback in
            // SqlQueryState.
            if (builder.AsynchronousProcessing)
            {
                connection.Open();
                var result = new TypedAsyncResult<List<string[]>>(callback, state);
                command.BeginExecuteReader(OnQueryComplete, new Solmeren.IdentityModel.Threading.SqlQueryState(result, command), CommandBehavior.CloseConnection);
                return result;
            }
            else
            {
                // Synchronous path: the reader, command and connection are all disposed before a
                // completed result holding the rows is returned.
                using (connection)
                {
                    connection.Open();

                    using (command)
                    {
                        List<string[]> result = null;

                        using (var reader = command.ExecuteReader())
                        {
                            result = ReadData(reader);
                        }

                        return (new Solmeren.IdentityModel.Threading.TypedCompletedAsyncResult<List<string[]>>(result, callback, state));
                    }
                }
            }
        }

        public string[][] EndExecuteQuery(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");
            // This postcondition applies to the whole method; contract calls must precede the work.
            Contract.Ensures(Contract.Result<string[][]>() != null);

            // Unwraps the row list from either kind of result and copies it into an array.
            var resultContainer = Solmeren.IdentityModel.Threading.IAsyncResultExtension.EndWithDispose<List<string[]>, TypedAsyncResult<List<string[]>>>(result);
            return resultContainer != null ? resultContainer.ToArray() : null;
        }

        /// <summary>
        /// Keeps only column 0, and only non-null values whose SQL type name is varchar, so
        /// nvarchar, int and other columns are skipped. Each kept value becomes a one-element
        /// array. For example, the rows "admin", NULL and "user" give [["admin"], ["user"]].
        /// </summary>
        static List<string[]> ReadData(SqlDataReader reader)
        {
            Contract.Requires(reader != null);
            var result = new List<string[]>();

            while (reader.Read())
            {
                if (!(reader.IsDBNull(0)) && string.Equals(reader.GetDataTypeName(0), "varchar", StringComparison.InvariantCultureIgnoreCase))
                {
                    result.Add(new string[] {
                        reader.GetString(0)
                    });
                }
            }
            List<string[]> returnValue = result;
            return returnValue;
        }

        static void ParseQueryString(string query, bool union, string[] queryParameterValues, out string[] queryParameterNames, out string parameterizedQuery)
        {
            if (query == null)
            {
                throw new AttributeStoreQueryFormatException(SR.ID3001);
            }
            queryParameterNames = null;
            parameterizedQuery = query;
            // A quoted placeholder such as '{0}' would become '@p_0', a string literal instead of
            // a bound parameter, so such templates are refused.
            var quoteMatch = Regex.Match(query, @"'{[0-9]+}'", RegexOptions.CultureInvariant);

            if (quoteMatch.Success)
            {
                throw new AttributeStoreQueryFormatException(SR.ID3002Format(query, quoteMatch.Value));
            }
            // With no values, the query is returned unchanged and no parameter names are produced.
            if (queryParameterValues != null && queryParameterValues.Length != 0)
            {
                queryParameterNames = new string[queryParameterValues.Length];

                for (int i = 0; i < queryParameterValues.Length; ++i)
                {
                    queryParameterNames[i] = "@p_" + i.ToString(CultureInfo.InvariantCulture);
                }
                if (union)
                {
                    string concatenatedQuery         = string.Empty;

                    for (int i = 1; i < queryParameterValues.Length; i++)
                    {
                        if (i == 1)
                        {
                            concatenatedQuery = query;
                        }
                        else
                        {
                            concatenatedQuery = concatenatedQuery + " UNION ALL " + query.Replace("{1}", "{" + i.ToString(CultureInfo.InvariantCulture) + "}");
                        }
                    }
                    query  = concatenatedQuery;
                }
                try
                {
                    // The string[] is passed as the params object[], so each name fills one
                    // placeholder. A placeholder index with no matching value, such as {3} when
                    // there are 3 values, throws FormatException, which is wrapped here.
                    parameterizedQuery = string.Format(CultureInfo.InvariantCulture, query, queryParameterNames);
                }
                catch (FormatException exception)
                {
                    throw new AttributeStoreQueryFormatException(SR.ID3004Format(query, queryParameterValues.Length), exception);
                }
            }
        }

        /// <summary>
        /// Completion callback for the asynchronous path. It reads the rows, disposes the command,
        /// and completes the pending result with either the rows or the exception.
        /// </summary>
        void OnQueryComplete(IAsyncResult asynResult)
        {
            var     state = asynResult.AsyncState as Solmeren.IdentityModel.Threading.SqlQueryState;
            List<string[]> result = null;

            try
            {
                using (var reader = state.SqlCommand.EndExecuteReader(asynResult))
                {
                    result = ReadData(reader);
                }
            }
            catch (Exception exception)
            {
                // The reader was never obtained, so CloseConnection cannot close the connection
                // and it is closed here before the result is completed with the exception.
                state.SqlCommand.Connection.Close();
                state.SqlCommand.Dispose();
                (state.AsyncResult as TypedAsyncResult<List<string[]>>).Complete(null, false, exception);
                return;
            }
            state.SqlCommand.Dispose();
            Contract.Assert(state.AsyncResult is TypedAsyncResult<List<string[]>>, "asyncResult");
            (state.AsyncResult as TypedAsyncResult<List<string[]>>).Complete(result, false);
        }
    }
}
