namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Derives from Exception directly, not from RequestException, so a handler that catches
    /// RequestException does not see it.
    /// </summary>
    [Serializable]
    public class MissingAppliesToException : Exception
    {
        public MissingAppliesToException()
            : base("The request is missing relying party identity information.")
        {
        }

        public MissingAppliesToException(String message)
            : base(message)
        {
        }

        public MissingAppliesToException(String message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Needed so the exception can be rebuilt after it crosses a serialization boundary.
        /// </summary>
        protected MissingAppliesToException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
