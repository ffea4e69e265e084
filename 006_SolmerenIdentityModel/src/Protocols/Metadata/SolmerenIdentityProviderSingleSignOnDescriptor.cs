namespace Solmeren.IdentityModel.Protocols.Metadata
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Security.Cryptography;
    using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Represents an SSO Identity Provider
    /// </summary>
    public class SolmerenIdentityProviderSingleSignOnDescriptor : IdentityProviderSingleSignOnDescriptor
    {
        /// <summary>
        /// Length in bytes of SourceId. It is also the size of the buffer the serializer reads
        /// into.
        /// </summary>
        internal const int SourceIdLenght = 20;

        private byte[] sourceId;

        /// <summary>
        /// Gets or sets source id of Identity Provider. 20 bytes, serialized as a hex string
        /// </summary>
        public byte[] SourceId
        {
            get { return this.sourceId; }
            set 
            {
                // Null means no SourceID is written. Otherwise exactly 20 bytes are required,
                // which serialize as 40 hex characters.
                Contract.Requires<ArgumentException>(value == null || value.Length == SourceIdLenght, "value");

                this.sourceId = value; 
            }
        }
    }
}
