namespace Solmeren.IdentityModel.Engine.AttributeStore {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Identify the exceptions while handling attribute stores.
    /// </summary>
    [Serializable]
    public class AttributeStoreConfigurationException : Exception {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreConfigurationException"/> class.
        /// </summary>
        public AttributeStoreConfigurationException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreConfigurationException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public AttributeStoreConfigurationException(string message) : base(message) { }
     
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreConfigurationException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception.</param>
        public AttributeStoreConfigurationException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeStoreConfigurationException"/> class.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        protected AttributeStoreConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion //Constructors
    }
}
