using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getAllowableActions Web Service response.
    /// </summary>
    [Serializable]
    public class GetAllowableActionsResponse : AllowableActions, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Allowable Actions response message.
        /// </summary>
        public GetAllowableActionsResponse()
        {
        }

        /// <summary>
        /// Creates a new instance of the Get Allowable Actions response message.
        /// </summary>
        /// <param name="allowableActions">The allowable actions.</param>
        public GetAllowableActionsResponse(IEnumerable<string> allowableActions)
        {
            // Action names are added in the order given. The parameterless constructor leaves the
            // set empty.
            this.AddRange(allowableActions);
        }

        /// <summary>
        /// Creates a new instance of the Get Allowable Actions response message.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serialization context.</param>
        protected GetAllowableActionsResponse(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
