namespace Solmeren.IdentityModel.Http
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Knows the message types of a serializer and creates the one that best fits a set of fields.
    /// </summary>
    internal sealed class HttpMessageFactory : IHttpMessageFactory
    {
        readonly Dictionary<Type, MessageDescription> descriptions;

        public HttpMessageFactory(IEnumerable<Type> messageTypes)
        {
            this.descriptions = messageTypes.Distinct().ToDictionary(t => t, t => new MessageDescription(t));
        }

        /// <summary>
        /// Gets the description of a message type, or null when this factory does not know it.
        /// </summary>
        public MessageDescription GetMessageDescription(Type messageType)
        {
            MessageDescription description;
            this.descriptions.TryGetValue(messageType, out description);
            return description;
        }

        /// <summary>
        /// Picks the message type that best fits the fields, or null when none fits.
        /// </summary>
        public MessageDescription FindMessageDescription(IDictionary<string, string> fields)
        {
            MessageDescription best = null;
            int bestScore = -1;
            foreach (var description in this.descriptions.Values)
            {
                int score;
                if (description.Matches(fields, out score) && score > bestScore)
                {
                    best = description;
                    bestScore = score;
                }
            }

            return best;
        }

        /// <summary>
        /// Creates the best fitting message and fills its parts; fields that are no part go to
        /// <see cref="IHttpMessage.ExtraData"/>. Returns null when no message type fits.
        /// </summary>
        public IHttpMessage CreateMessage(Uri baseUrl, HttpDeliveryMethods method, IDictionary<string, string> fields)
        {
            fields = fields ?? new Dictionary<string, string>();
            var description = this.FindMessageDescription(fields);
            return description != null ? CreateMessage(description, baseUrl, method, fields) : null;
        }

        internal static IHttpProtocolMessage CreateMessage(MessageDescription description, Uri baseUrl, HttpDeliveryMethods method, IDictionary<string, string> fields)
        {
            var message = description.CreateMessage(baseUrl, method);
            var partNames = new HashSet<string>(StringComparer.Ordinal);
            foreach (var part in description.Parts)
            {
                partNames.Add(part.Name);
                string value;
                if (fields.TryGetValue(part.Name, out value) && value != null && (part.AllowEmpty || value.Length != 0))
                {
                    part.SetValue(message, value);
                }
            }

            foreach (var field in fields)
            {
                if (!partNames.Contains(field.Key))
                {
                    message.ExtraData[field.Key] = field.Value;
                }
            }

            return message;
        }
    }
}
