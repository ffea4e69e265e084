/*
 * Represents a SAML status code as a qualified name plus an optional nested sub-status, which can
 * chain to further levels. Static properties build the standard codes, and the three version
 * properties nest a specific reason under a VersionMismatch top-level code. Each getter returns a
 * new instance, so a caller that changes SubStatus does not affect the code that other callers
 * get.
 */
using System;
using System.Diagnostics.Contracts;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    class SamlStatusCode
    {
        SamlStatusCode subStatus;
        XmlQualifiedName value;

        /// <summary>
        /// Delegates with a null sub-status, so the resulting code has no nested level.
        /// </summary>
        public SamlStatusCode(XmlQualifiedName value)
            : this(value, null)
        {
            Contract.Requires<ArgumentNullException>(value != null, "value");
        }

        public SamlStatusCode(XmlQualifiedName value, SamlStatusCode subStatus)
        {
            Contract.Requires<ArgumentNullException>(value != null, "value");
            this.value = value;
            this.subStatus = subStatus;
        }

        public static SamlStatusCode Success
        {
            get { return new SamlStatusCode(SamlConstants.StatusCodes.Success); }
        }

        public static SamlStatusCode Requester
        {
            get { return new SamlStatusCode(SamlConstants.StatusCodes.Requester); }
        }

        public static SamlStatusCode Responder
        {
            get { return new SamlStatusCode(SamlConstants.StatusCodes.Responder); }
        }

        public static SamlStatusCode RequestVersionTooHigh
        {
            // Produces a two-level chain: VersionMismatch at the top, with RequestVersionTooHigh
            // as its SubStatus.
            get { return new SamlStatusCode(SamlConstants.StatusCodes.VersionMismatch, new SamlStatusCode(SamlConstants.StatusCodes.RequestVersionTooHigh)); }
        }

        public static SamlStatusCode RequestVersionTooLow
        {
            get { return new SamlStatusCode(SamlConstants.StatusCodes.VersionMismatch, new SamlStatusCode(SamlConstants.StatusCodes.RequestVersionTooLow)); }
        }

        public static SamlStatusCode RequestVersionDeprecated
        {
            get { return new SamlStatusCode(SamlConstants.StatusCodes.VersionMismatch, new SamlStatusCode(SamlConstants.StatusCodes.RequestVersionDeprecated)); }
        }   

        /// <summary>
        /// Settable, unlike Value; null means there is no nested level.
        /// </summary>
        public SamlStatusCode SubStatus
        {
            get { return subStatus; }
            set { subStatus = value; }
        }

        public XmlQualifiedName Value
        {
            get { return value; }
        }
    }
}
