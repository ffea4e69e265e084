namespace Solmeren.IdentityModel.Engine.AttributeStore {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    /// <summary>
    /// Identify the exceptions encountered when parsing the query from
    /// attribute store configuration section.
    /// </summary>
    [Serializable]
    public class AttributeStoreQueryFormatException : Exception {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreQueryFormatException"/> class.
        /// </summary>
        public AttributeStoreQueryFormatException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreQueryFormatException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public AttributeStoreQueryFormatException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreQueryFormatException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception.</param>
        public AttributeStoreQueryFormatException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreQueryFormatException"/> class.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        [SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes", Justification = "No BaseType member, because it is too trivial.")]
        protected AttributeStoreQueryFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion //Constructors
    }
}
