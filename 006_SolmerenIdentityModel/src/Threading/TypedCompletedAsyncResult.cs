namespace Solmeren.IdentityModel.Threading
{
    using System;
    using Microsoft.IdentityModel.Threading;

    /// <summary>
    /// A typed IAsyncResult that indicates it completed.
    /// </summary>
    /// <typeparam name="T">The type of the AsyncResult.</typeparam>
    internal class TypedCompletedAsyncResult<T> : TypedAsyncResult<T>
    {
        /// <summary>
        /// Initializes a new instance of the TypedCompletedAsyncResult class.
        /// </summary>
        /// <param name="result">The result for the TypedAsyncResult.</param>
        /// <param name="callback">The AsyncCallback method.</param>
        /// <param name="state">The state of the AsyncResult.</param>
        public TypedCompletedAsyncResult(T result, AsyncCallback callback, object state)
            :
            base(callback, state)
        {
            // The operation finishes inside the constructor. The true flag reports that it
            // completed synchronously.
            this.Complete(result, true);
        }

        /// <summary>
        /// Initializes a new instance of the TypedCompletedAsyncResult class.
        /// </summary>
        /// <param name="result">The result for the TypedAsyncResult.</param>
        /// <param name="callback">The AsyncCallback method.</param>
        /// <param name="state">The state of the AsyncResult.</param>
        /// <param name="exception">An exception to report as the result of the operation.</param>
        public TypedCompletedAsyncResult(T result, AsyncCallback callback, object state, Exception exception)
            :
            base(callback, state)
        {
            // The exception is passed to Complete together with the result, as the outcome of the
            // operation.
            this.Complete(result, true, exception);
        }

        /// <summary>
        /// Ends the IAsyncRequest and disposes of it.
        /// </summary>
        /// <param name="result">The IAsyncResult to end.</param>
        /// <returns>The result.</returns>
        public static T EndWithDispose(IAsyncResult result)
        {
            // Unlike End, this overload also disposes the result after ending it.
            return IAsyncResultExtension.EndWithDispose<T, TypedCompletedAsyncResult<T>>(result);
        }

        /// <summary>
        /// Waits for the IAsyncResult to complete.
        /// </summary>
        /// <param name="result">The IAsycnResult to end.</param>
        /// <returns>The result.</returns>
        public static T End(IAsyncResult result)
        {
            // Only instances of this class are accepted. Any other IAsyncResult, or null, throws
            // ArgumentException whose message is the contract failure text and whose paramName is
            // "result".
            RuntimeFailureMethods.Requires<ArgumentException>(result is TypedCompletedAsyncResult<T>, "result", "result is TypedCompletedAsyncResult<T>");
            T retval = TypedAsyncResult<T>.End(result);
            return retval;
        }
    }
}
