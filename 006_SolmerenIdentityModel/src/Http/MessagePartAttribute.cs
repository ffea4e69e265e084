namespace Solmeren.IdentityModel.Http
{
    using System;

    /// <summary>
    /// Marks a property or field of an HTTP message as a part (query string or form field) of the
    /// message. Without a name the member name is the part name. A static field is a fixed part:
    /// its value is written on sending and must match on reading.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class MessagePartAttribute : Attribute
    {
        public MessagePartAttribute()
        {
        }

        public MessagePartAttribute(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the part name, or null to use the member name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets whether the part must be present for the message to be read or sent.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Gets or sets whether an empty value counts as a value; otherwise it counts as absent.
        /// </summary>
        public bool AllowEmpty { get; set; }
    }
}
