namespace Solmeren.IdentityModel.Protocols.WSTrust
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.Contracts;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
    using System.Xml;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// Represents the ContextData content.
    /// </summary>
    [Serializable]
    public class ContextDataContent : ISerializable
    {
        /// <summary>
        /// Holds mixed element content; the string constructor leaves this empty and sets only
        /// context, while the element constructor leaves context null.
        /// </summary>
        private readonly Collection<XmlElement> elements;
        private readonly string context;

        /// <summary>
        /// Creates an instance of the <see cref="ContextDataContent"/> class with mixed content.
        /// </summary>
        /// <param name="elements">The elements.</param>
        public ContextDataContent(IEnumerable<XmlElement> elements)
        {
            Contract.Requires(elements != null);

            this.elements = new Collection<XmlElement>();
            foreach (XmlElement element in elements)
            {
                this.elements.Add(element);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextDataContent"/> class. Used in serialization.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected ContextDataContent( SerializationInfo info, StreamingContext context )
        {
            Contract.Requires( info != null );

            // Rebuilds state written by GetObjectData: context as a string and each element as its
            // outer XML.
            this.elements = new Collection<XmlElement>();
            this.context = info.GetString( "context" );
            var list = ( List<string> )info.GetValue( "elements", typeof( List<string> ) );

            XmlDocument doc = new XmlDocument();
            // External entities and DTD references are not resolved while restoring the serialized
            // XML.
            doc.XmlResolver = null;

            // Reusing one document works because LoadXml replaces the content and the earlier
            // DocumentElement is detached, not changed; every restored element is still owned by
            // this shared document. An empty list gives no elements.
            foreach ( var item in list )
            {
                doc.LoadXml( item );
                this.elements.Add( doc.DocumentElement );
            }
        }

        /// <summary>
        /// Creates an instance of the <see cref="ContextDataContent"/> class with character only content.
        /// </summary>
        /// <param name="context">The context.</param>
        public ContextDataContent(string context)
        {
            // Character-only content needs a non-empty string; use the element constructor for
            // element content.
            Contract.Requires(!string.IsNullOrEmpty(context));

            this.elements = new Collection<XmlElement>();
            this.context = context;
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        public string Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Gets the element content.
        /// </summary>
        public Collection<XmlElement> Elements
        {
            get
            {
                return this.elements;
            }
        }

        /// <summary>
        /// When implemented, populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>) for this serialization.</param>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            Contract.Requires( info != null );
            info.AddValue( "context", this.context );
            // Elements are stored as outer XML strings, so only the markup survives a round trip,
            // not the owner document.
            info.AddValue( "elements", this.elements.ToList().ConvertAll<string>( x => x.OuterXml ) );
        }
    }
}
