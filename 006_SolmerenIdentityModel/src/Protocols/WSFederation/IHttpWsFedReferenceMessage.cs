using System;

namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    /// <summary>
    /// A marker for a reference message that also provides
    /// the ability to access the bound artifact.
    /// </summary>
    internal interface IHttpWsFedReferenceMessage
    {
        /// <summary>
        /// Gets the artifact in string form.
        /// </summary>
        string Data { get; set; }
        /// <summary>
        /// Gets the artifact in Uri form.
        /// </summary>
        Uri DataPtr { get; }
    }
}
