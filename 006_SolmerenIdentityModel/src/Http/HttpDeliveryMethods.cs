using System;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Flags to indicate which methods are allowable for a binding.
    /// </summary>
    [Flags]
    public enum HttpDeliveryMethods
    {
        /// <summary>
        /// No allowable methods.
        /// </summary>
        None = 0,
        /// <summary>
        /// Default.  POST only.
        /// </summary>
        PostRequest = 0x00000002,
        /// <summary>
        /// Indicates the binding can accept an encoded GET message.
        /// </summary>
        GetRequest = 0x00000004,
        /// <summary>
        /// Minimum HTTP methods.
        /// </summary>
        VerbMask = 6,
    }
}
