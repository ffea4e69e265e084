/*
 * Only the two generic Requires overloads do anything at run time; they pass the condition and
 * message to RuntimeFailureMethods. The members marked [Conditional("CONTRACTS_FULL")] are removed
 * at every call site, arguments included, unless that symbol is defined, so their conditions are
 * never evaluated and side effects inside them do not happen. Result, OldValue and ForAll are
 * ordinary methods.
 */
namespace System.Diagnostics.Contracts
{
    using System;
    using System.Collections.Generic;
    using Solmeren.IdentityModel;

    /// <summary>
    /// Source-level contract class that takes the place of the framework's one inside this assembly.
    /// No contracts rewriter runs on this build, so Requires&lt;TException&gt; hands on to
    /// <see cref="RuntimeFailureMethods"/>, as the rewriter would; the other members compile away.
    /// </summary>
    internal static class Contract
    {
        /// <summary>
        /// Not conditional, so the condition is always evaluated at the call site; no message is
        /// passed on.
        /// </summary>
        public static void Requires<TException>(bool condition) where TException : Exception
        {
            RuntimeFailureMethods.Requires<TException>(condition, null, null);
        }

        public static void Requires<TException>(bool condition, string userMessage) where TException : Exception
        {
            RuntimeFailureMethods.Requires<TException>(condition, userMessage, null);
        }

        /// <summary>
        /// Without CONTRACTS_FULL, a call such as Requires(Check()) disappears entirely and Check
        /// is never called.
        /// </summary>
        [Conditional("CONTRACTS_FULL")]
        public static void Requires(bool condition) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Requires(bool condition, string userMessage) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Ensures(bool condition) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Ensures(bool condition, string userMessage) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Assert(bool condition) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Assert(bool condition, string userMessage) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Assume(bool condition) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Assume(bool condition, string userMessage) { }

        [Conditional("CONTRACTS_FULL")]
        public static void Invariant(bool condition) { }

        /// <summary>
        /// Only meaningful inside an Ensures argument, which is compiled away; called on its own it
        /// simply yields default(T), for example null or 0.
        /// </summary>
        public static T Result<T>() { return default(T); }

        /// <summary>
        /// Returns the value as it is now, not a value captured on entry to the method.
        /// </summary>
        public static T OldValue<T>(T value) { return value; }

        /// <summary>
        /// Stops at the first item that fails the predicate; an empty collection gives true, and a
        /// null collection throws NullReferenceException from the foreach.
        /// </summary>
        public static bool ForAll<T>(IEnumerable<T> collection, Predicate<T> predicate)
        {
            foreach (T item in collection)
            {
                if (!predicate(item))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
