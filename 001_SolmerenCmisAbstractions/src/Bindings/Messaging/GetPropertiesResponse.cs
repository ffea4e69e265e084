using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getProperties Web Service response.
    /// </summary>
    [Serializable]
    public class GetPropertiesResponse : PropertyDictionary, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Properties response message.
        /// </summary>
        /// <param name="properties">The property values.</param>
        public GetPropertiesResponse(IPropertyDictionary properties)
        {
            // The properties are copied into this dictionary. The serialization constructor
            // instead restores the content from the serialized state.
            this.AddRange(properties);
        }

        /// <summary>
        /// Creates a new instance of the Get Properties response message.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serialization context.</param>
        protected GetPropertiesResponse(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
