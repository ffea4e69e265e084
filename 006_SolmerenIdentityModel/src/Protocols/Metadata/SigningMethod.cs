namespace Solmeren.IdentityModel.Protocols.Metadata
{
    using System;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// Specifies one supported signing method
    /// </summary>
    public class SigningMethod
    {
        private Uri algorithm;

        private uint? minKeySize;

        private uint? maxKeySize;

        /// <summary>
        /// Creates a signing method
        /// </summary>
        /// <param name="algorithm"> Algorithm to use. Should be one of the known signature method constants
        /// (e.g. see System.IdentityModel.Tokens.SecurityAlgorithms)</param>
        /// <param name="minKeySize"> Minimum key size to use with this algorithm.</param>
        /// <param name="maxKeySize"> Maximum key size to use with this algorithm.</param>
        public SigningMethod(Uri algorithm, uint? minKeySize, uint? maxKeySize)
        {
            // The algorithm must be an absolute URI, as for DigestMethod. Either key size may be
            // null, and then its attribute is omitted.
            Contract.Requires<ArgumentNullException>(algorithm != null, "algorithm != null");
            // No ordering between minKeySize and maxKeySize is checked here or in the setters.
            Contract.Requires<ArgumentException>(algorithm.IsAbsoluteUri, "algorithm.IsAbsoluteUri");

            this.algorithm = algorithm;
            this.minKeySize = minKeySize;
            this.maxKeySize = maxKeySize;
        }

        /// <summary>
        /// Gets or sets Algorithm to use. Should be one of the known signature method constants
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
                // Keeps the constructor's rule, so the serializer can write AbsoluteUri without a
                // null check.
                Contract.Requires<ArgumentNullException>(value != null, "value");
                Contract.Requires<ArgumentException>(value.IsAbsoluteUri, "value");

                this.algorithm = value;
            }
        }

        /// <summary>
        /// Gets/Sets the minimum key size supported.
        /// </summary> 
        public Nullable<uint> MinKeySize
        {
            get
            {
                return this.minKeySize;
            }
            set
            {
                this.minKeySize = value;
            }
        }

        /// <summary>
        /// Gets/Sets the maximum key size supported.
        /// </summary> 
        public Nullable<uint> MaxKeySize
        {
            get
            {
                return this.maxKeySize;
            }
            set
            {
                this.maxKeySize = value;
            }
        }
    }
}
