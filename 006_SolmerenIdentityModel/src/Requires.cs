namespace Solmeren.IdentityModel
{
    using System;
    using Diagnostic;

    /// <summary>
    /// Argument checks that throw whatever the build; unlike contracts they never compile away.
    /// </summary>
    internal static class Requires
    {
        public static void NotNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperArgumentNull(parameterName);
            }
        }

        public static void NotEmpty(string value, string parameterName)
        {
            if (value != null && value.Length == 0)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperArgument(parameterName, string.Format("The argument '{0}' must not be empty.", parameterName));
            }
        }
    }
}
