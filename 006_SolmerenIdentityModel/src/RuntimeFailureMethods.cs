namespace Solmeren.IdentityModel
{
    using System;
    using System.Diagnostics.Contracts.Internal;
    using System.Diagnostics.Contracts;
    using System.Reflection;
    using Diagnostic;

    /// <summary>
    /// A set of methods to indicate problems in the code.
    /// </summary>
    internal static class RuntimeFailureMethods
    {
        /// <summary>
        /// Represents a validation method.
        /// Validates an argument.
        /// </summary>
        /// <typeparam name="TException">The type of exception to throw if the condition fails.</typeparam>
        /// <param name="condition">The condition to evaluate.</param>
        /// <param name="message">A string to include if a failure message is printed.</param>
        /// <param name="conditionText">The text of the condition.</param>
        public static void Requires<TException>(bool condition, string message, string conditionText) where TException : Exception
        {
            // A condition that holds costs nothing. Reflection runs only on failure.
            if (!condition)
            {
                // The text returned from the contract-failed event becomes the exception's
                // message.
                string failure = ContractHelper.RaiseContractFailedEvent(ContractFailureKind.Precondition, message, conditionText, null);
                Exception exception = null;
                ConstructorInfo ctorInfo = typeof(TException).GetConstructor(new Type[] { typeof(string), typeof(string) });
                if (ctorInfo != null)
                {
                    // Two-string constructors differ in order. ArgumentNullException takes
                    // (paramName, message) and ArgumentException takes (message, paramName). So
                    // "message", which callers pass as a parameter name, is placed by the name of
                    // the first parameter.
                    if (ctorInfo.GetParameters()[0].Name == "paramName")
                        exception = (ctorInfo.Invoke(new object[] { message, failure }) as TException);
                    else
                        exception = (ctorInfo.Invoke(new object[] { failure, message }) as TException);
                }
                else
                {
                    // Types without a two-string constructor fall back to a single message
                    // constructor.
                    ctorInfo = typeof(TException).GetConstructor(new Type[] { typeof(string) });
                    if (ctorInfo != null)
                    {
                        exception = (ctorInfo.Invoke(new object[] { failure }) as TException);
                    }
                }

                // If no usable constructor exists, the failure is reported as an ArgumentException
                // instead.
                if (exception == null)
                {
                    exception = new ArgumentException(failure, message);
                }

                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(exception);
            }
        }
    }
}
