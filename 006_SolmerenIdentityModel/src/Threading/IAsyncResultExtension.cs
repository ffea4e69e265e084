namespace Solmeren.IdentityModel.Threading
{
    using System;
    using Microsoft.IdentityModel.Threading;

    /// <summary>
    /// Extension methods for IAsyncResult.
    /// </summary>
    internal static class IAsyncResultExtension
    {
        /// <summary>
        /// Ends the IAsyncResult and disposes of it.
        /// </summary>
        /// <typeparam name="T">The result type.</typeparam>
        /// <typeparam name="A">The type of IAsyncResult to end.</typeparam>
        /// <param name="result">The IAsynResult to end.</param>
        /// <returns>The result.</returns>
        public static T EndWithDispose<T, A>(this IAsyncResult result) where A : TypedAsyncResult<T>
        {
            // A null result, or one that is not an A, fails here with ArgumentException whose
            // paramName is "result".
            RuntimeFailureMethods.Requires<ArgumentException>(result as A != null, "result", "result as A != null");
            A typedResult = result as A;
            T retval;
            // Dispose runs in finally, so the result is released even when End throws.
            try
            {
                retval = TypedAsyncResult<T>.End(typedResult);
            }
            finally
            {
                if (typedResult != null)
                {
                    ((IDisposable)typedResult).Dispose();
                }
            }

            return retval;
        }
    }
}
