namespace Solmeren.IdentityModel.Protocols.Metadata
{
    using Microsoft.IdentityModel.Tokens;
    using System;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Creates a digest method
    /// </summary>
    public class DigestMethod
    {
        private Uri algorithm;

        /// <summary>
        /// Creates a digest method
        /// </summary>
        /// <param name="algorithm"> Algorithm to use. Should be one of the known digest method constants
        /// (e.g. see System.IdentityModel.Tokens.SecurityAlgorithms)</param>
        public DigestMethod(Uri algorithm)
        {
            // Only absolute URIs are accepted, because the serializer writes
            // Algorithm.AbsoluteUri. The reader also drops relative values before constructing.
            Contract.Requires<ArgumentNullException>(algorithm != null, "algorithm != null");
            Contract.Requires<ArgumentException>(algorithm.IsAbsoluteUri, "algorithm.IsAbsoluteUri");

            this.algorithm = algorithm;
        }

        /// <summary>
        /// Gets or sets Algorithm to use. Should be one of the known digest method constants
        /// (e.g. see System.IdentityModel.Tokens.SecurityAlgorithms)
        /// </summary>
        public Uri Algorithm
        {
            get
            {
                return this.algorithm;
            }
            set
            {
                // Same rule as the constructor: Algorithm is never null or relative after
                // construction.
                Contract.Requires<ArgumentNullException>(value != null, "value");
                Contract.Requires<ArgumentException>(value.IsAbsoluteUri, "value");

                this.algorithm = value;
            }
        }
    }
}
