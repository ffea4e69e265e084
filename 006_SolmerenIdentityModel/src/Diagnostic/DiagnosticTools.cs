/*
 * Sends the assembly's exception traces and log messages to one shared TraceSource. A static
 * holder creates the source once, builds an ExceptionUtility and a LogUtility around it, and hands
 * them out through two static properties. ExceptionUtility traces an exception and returns it for
 * the caller to throw, traces handled exceptions, and tells which exceptions are fatal. LogUtility
 * formats a message with an optional category and exception text. Both check the source's switch
 * before formatting anything.
 */
namespace Diagnostic
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Entry point to the diagnostic helpers of the assembly: exception tracing and logging, both
    /// written to the "Solmeren.IdentityModel" trace source.
    /// </summary>
    internal static class DiagnosticTools
    {
        /// <summary>
        /// Both helpers below share this source, so configuring this one trace source name controls
        /// exception tracing and logging together.
        /// </summary>
        internal static readonly TraceSource TraceSource = new TraceSource("Solmeren.IdentityModel");

        static readonly ExceptionUtility exceptionUtil = new ExceptionUtility(TraceSource);
        static readonly LogUtility logUtil = new LogUtility(TraceSource);

        /// <summary>
        /// Gets the helper that traces exceptions before callers throw them.
        /// </summary>
        public static ExceptionUtility ExceptionUtil
        {
            get { return exceptionUtil; }
        }

        /// <summary>
        /// Gets the helper that writes log entries.
        /// </summary>
        public static LogUtility LogUtil
        {
            get { return logUtil; }
        }
    }

    /// <summary>
    /// Traces exceptions and hands them back, so callers write "throw ExceptionUtil.ThrowHelperError(...)".
    /// </summary>
    internal class ExceptionUtility
    {
        readonly TraceSource traceSource;

        internal ExceptionUtility(TraceSource traceSource)
        {
            this.traceSource = traceSource;
        }

        /// <summary>
        /// Tells whether an exception must never be caught and swallowed.
        /// </summary>
        public static bool IsFatal(Exception exception)
        {
            while (exception != null)
            {
                // InsufficientMemoryException derives from OutOfMemoryException but is excluded,
                // so it does not count as fatal.
                if ((exception is OutOfMemoryException && !(exception is InsufficientMemoryException)) ||
                    exception is ThreadAbortException ||
                    exception is AccessViolationException ||
                    exception is StackOverflowException ||
                    exception is SEHException)
                {
                    return true;
                }

                // Wrappers count as fatal when what they wrap is.
                if (exception is TypeInitializationException || exception is TargetInvocationException)
                {
                    // For example, a TargetInvocationException wrapping an
                    // AccessViolationException loops once and returns true. One wrapping an
                    // ArgumentException breaks out and returns false. A wrapper with no inner
                    // exception ends the loop on null and returns false.
                    exception = exception.InnerException;
                }
                else
                {
                    break;
                }
            }

            return false;
        }

        public Exception ThrowHelper(Exception exception, TraceEventType eventType)
        {
            this.TraceException(exception, eventType, "Throwing");
            // The exception is returned rather than thrown, so the throw statement stays in the
            // caller's code.
            return exception;
        }

        public Exception ThrowHelperError(Exception exception)
        {
            return this.ThrowHelper(exception, TraceEventType.Error);
        }

        public Exception ThrowHelperArgument(string message)
        {
            return this.ThrowHelperError(new ArgumentException(message));
        }

        public Exception ThrowHelperArgument(string paramName, string message)
        {
            return this.ThrowHelperError(new ArgumentException(message, paramName));
        }

        public Exception ThrowHelperArgumentNull(string paramName)
        {
            return this.ThrowHelperError(new ArgumentNullException(paramName));
        }

        public void TraceHandledException(Exception exception, TraceEventType eventType)
        {
            this.TraceException(exception, eventType, "Handling");
        }

        void TraceException(Exception exception, TraceEventType eventType, string action)
        {
            // A null exception, or a switch level that excludes eventType, skips the string
            // formatting entirely.
            if (exception != null && this.traceSource.Switch.ShouldTrace(eventType))
            {
                // The output reads "Throwing System.ArgumentNullException: " followed by the
                // exception's full text, with event id 0.
                this.traceSource.TraceEvent(eventType, 0, string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}", action, exception.GetType().FullName, exception));
            }
        }
    }

    /// <summary>
    /// Writes log entries to the trace source.
    /// </summary>
    internal class LogUtility
    {
        readonly TraceSource traceSource;

        internal LogUtility(TraceSource traceSource)
        {
            this.traceSource = traceSource;
        }

        public void Write(string message)
        {
            // The message-only form logs at Information and the exception form at Error. Both pass
            // no category and a negative event id.
            this.Write(message, null, -1, -1, TraceEventType.Information, null);
        }

        public void Write(string message, Exception exception)
        {
            this.Write(message, null, -1, -1, TraceEventType.Error, exception);
        }

        public void Write(string message, object category, int priority, int eventId, TraceEventType severity, Exception exception)
        {
            // Returning before any formatting keeps disabled severities cheap.
            if (!this.traceSource.Switch.ShouldTrace(severity))
            {
                return;
            }

            string text = message;
            if (category != null)
            {
                // For example, category "Token" and message "expired" give "[Token] expired". An
                // exception then adds its text on the next line.
                text = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", category, text);
            }

            if (exception != null)
            {
                text = string.Concat(text, Environment.NewLine, exception.ToString());
            }

            // A negative event id, such as the -1 from the two short overloads, is written as 0.
            this.traceSource.TraceEvent(severity, eventId < 0 ? 0 : eventId, text);
        }
    }
}
