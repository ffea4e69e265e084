namespace Solmeren.IdentityModel.Threading
{
    using System;
    using System.Data.SqlClient;
    using Microsoft.IdentityModel.Threading;

    /// <summary>
    /// Class to hold the state for an asynchronous SQL query.
    /// </summary>
    internal class SqlQueryState
    {
        /// <summary>
        /// Both values are fixed for the life of the state object.
        /// </summary>
        private readonly AsyncResult asyncResult;
        private readonly SqlCommand command;

        /// <summary>
        /// Initializes a new instance of the SqlQueryState class.
        /// </summary>
        /// <param name="asyncResult">The AsyncResult for the operation.</param>
        /// <param name="command">The SqlCommand to use for the query.</param>
        public SqlQueryState(AsyncResult asyncResult, SqlCommand command)
        {
            // Here the middle argument is the parameter name. ArgumentNullException takes
            // paramName first, so a null asyncResult reports paramName "asyncResult".
            RuntimeFailureMethods.Requires<ArgumentNullException>(asyncResult != null, "asyncResult", "asyncResult != null");
            // A null command is rejected at construction, so the SqlCommand property never returns
            // null.
            RuntimeFailureMethods.Requires<ArgumentNullException>(command != null, "command", "command != null");

            this.asyncResult = asyncResult;
            this.command = command;
        }

        /// <summary>
        /// Gets the AsyncResult for this stat.
        /// </summary>
        public AsyncResult AsyncResult
        {
            get { return this.asyncResult; }
        }

        /// <summary>
        /// Gets the SqlCommand for this state.
        /// </summary>
        public SqlCommand SqlCommand
        {
            get { return this.command; }
        }
    }
}
