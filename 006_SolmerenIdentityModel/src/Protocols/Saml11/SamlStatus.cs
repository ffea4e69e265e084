using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    /// <summary>
    /// Summary information about the result of the SAML Request.
    /// </summary>
    internal class SamlStatus
    {
        private SamlStatusCode statusCode;
        private Collection<XmlElement> statusDetail;
        private string statusMessage;

        /// <summary>
        /// Initializes a SamlStatus from the specified SamlStatusCode.
        /// </summary>
        /// <param name="statusCode">Status code for SamlStatus element.</param>
        public SamlStatus( SamlStatusCode statusCode )
        {
            //parameter validation
            Contract.Requires<ArgumentNullException>( statusCode != null, "statusCode" );
            // Only top-level status codes are allowed here; any value outside
            // SamlConstants.StatusCodes.TopLevelCodes raises ArgumentOutOfRangeException. The
            // setter applies the same rule.
            Contract.Requires<ArgumentOutOfRangeException>( SamlConstants.StatusCodes.TopLevelCodes.Contains( statusCode.Value ),
                                                            "statusCode" );
            //parameter assignment
            this.statusDetail = new Collection<XmlElement>();
            this.statusCode = statusCode;
        }

        /// <summary>
        /// Gets or sets the SamlStatusCode of the SamlStatus element.
        /// </summary>
        public SamlStatusCode StatusCode
        {
            get
            {
                return this.statusCode;
            }
            set
            {
                Contract.Requires<ArgumentNullException>( value != null, "value" );
                Contract.Requires<ArgumentOutOfRangeException>( SamlConstants.StatusCodes.TopLevelCodes.Contains( value.Value ),
                                                                "value" );
                //parameter assignment
                this.statusCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the message attribute of the SamlStatus element.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return this.statusMessage;
            }
            set
            {
                // An empty string is stored as null, so "" and null read back the same.
                this.statusMessage = (!String.IsNullOrEmpty( value ) ? value : null);
            }
        }

        /// <summary>
        /// Gets a collection of XML elements containing additional error information.
        /// </summary>
        public Collection<XmlElement> StatusDetail
        {
            // Created empty in the constructor and never replaced. Callers append detail elements
            // here.
            get
            {
                return this.statusDetail;
            }
        }
    }
}
