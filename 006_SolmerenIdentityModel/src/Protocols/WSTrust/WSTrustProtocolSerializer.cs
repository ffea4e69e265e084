/*
 * Picks a WS-Trust serializer for a message and reads or writes it through one shared
 * serialization context. It holds request and response serializers for the Feb 2005 version and
 * for a 1.3 slot, which the two shorter constructors fill with the 1.4 serializers, so 1.4
 * extensions are read while the message is reported as WSTrust13. Reading probes the four
 * serializers in a fixed order; writing chooses by the message's exact runtime type and the
 * requested version.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using Diagnostic;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using System;
    using System.Diagnostics.Contracts;
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel.Security;
    using System.Xml;

    /// <summary>
    /// Serializer for the WsTrust protocol version 200502 and 200512.
    /// </summary>
    internal class WSTrustProtocolSerializer
    {
        /// <summary>
        /// Set once in the full constructor and never replaced; the 13 pair may hold any request
        /// and response serializer, not only 1.3 ones.
        /// </summary>
        private WSTrustRequestSerializer trust2005RequestSerializer;
        private WSTrustResponseSerializer trust2005ResponseSerializer;
        private WSTrustRequestSerializer trust13RequestSerializer;
        private WSTrustResponseSerializer trust13ResponseSerializer;
        private WSTrustSerializationContext serializationContext;

        /// <summary>
        /// Default wiring: Feb 2005 serializers, 1.4 serializers in the 1.3 slots, and a new
        /// context.
        /// </summary>
        public WSTrustProtocolSerializer()
            : this(new WSTrustFeb2005RequestSerializer(),
                   new WSTrustFeb2005ResponseSerializer(),
                   new WSTrust14RequestSerializer(),
                   new WSTrust14ResponseSerializer(),
                   new WSTrustSerializationContext())
        {

        }

        /// <summary>
        /// Same wiring as the default, but with a caller-supplied context that every read and write
        /// will use.
        /// </summary>
        public WSTrustProtocolSerializer(WSTrustSerializationContext serializationContext)
            : this(new WSTrustFeb2005RequestSerializer(), new WSTrustFeb2005ResponseSerializer(), new WSTrust14RequestSerializer(), new WSTrust14ResponseSerializer(), serializationContext)
        {
        }

        public WSTrustProtocolSerializer(WSTrustRequestSerializer trust2005RequestSerializer,
                                         WSTrustResponseSerializer trust2005ResponseSerializer,
                                         WSTrustRequestSerializer trust13RequestSerializer,
                                         WSTrustResponseSerializer trust13ResponseSerializer,
                                         WSTrustSerializationContext serializationContext)
        {
            // Each argument must be non-null; all five are checked before any field is assigned.
            Contract.Requires<ArgumentNullException>(trust2005RequestSerializer != null, "trust2005RequestSerializer");
            Contract.Requires<ArgumentNullException>(trust2005ResponseSerializer != null, "trust2005ResponseSerializer");
            Contract.Requires<ArgumentNullException>(trust13RequestSerializer != null, "trust13RequestSerializer");
            Contract.Requires<ArgumentNullException>(trust13ResponseSerializer != null, "trust13ResponseSerializer");
            Contract.Requires<ArgumentNullException>(serializationContext != null, "serializationContext");
            this.trust2005RequestSerializer = trust2005RequestSerializer;
            this.trust2005ResponseSerializer = trust2005ResponseSerializer;
            this.trust13RequestSerializer = trust13RequestSerializer;
            this.trust13ResponseSerializer = trust13ResponseSerializer;
            this.serializationContext = serializationContext;
        }

        /// <summary>
        /// Returns the held instance itself, so settings changed through it apply to later reads
        /// and writes.
        /// </summary>
        public WSTrustSerializationContext SerializationContext
        {
            get
            {
                return this.serializationContext;
            }
        }

        /// <summary>
        /// Runs the same four CanRead probes as ReadWsTrustMessage, so a true result means
        /// ReadWsTrustMessage finds a serializer instead of throwing, as long as the reader has not
        /// moved in between.
        /// </summary>
        public virtual bool CanReadWsTrustMesage(XmlReader reader)
        {
            Contract.Requires<ArgumentNullException>(reader != null, "reader");
            return this.trust2005RequestSerializer.CanRead(reader) || this.trust2005ResponseSerializer.CanRead(reader) || this.trust13RequestSerializer.CanRead(reader) || this.trust13ResponseSerializer.CanRead(reader);
        }

        public virtual WSTrustMessage ReadWsTrustMessage(XmlReader reader, out TrustVersion version)
        {
            Contract.Requires<ArgumentNullException>(reader != null, "reader");
            WSTrustMessage message;
            // The first serializer whose CanRead is true wins: 2005 before 1.3, request before
            // response within each version; version is set in the same branch as the read.
            if (this.trust2005RequestSerializer.CanRead(reader))
            {
                version = TrustVersion.WSTrustFeb2005;
                message = this.trust2005RequestSerializer.ReadXml(reader, this.serializationContext);
            }
            else if (this.trust2005ResponseSerializer.CanRead(reader))
            {
                version = TrustVersion.WSTrustFeb2005;
                message = this.trust2005ResponseSerializer.ReadXml(reader, this.serializationContext);
            }
            else if (this.trust13RequestSerializer.CanRead(reader))
            {
                version = TrustVersion.WSTrust13;
                message = this.trust13RequestSerializer.ReadXml(reader, this.serializationContext);
            }
            else if (this.trust13ResponseSerializer.CanRead(reader))
            {
                version = TrustVersion.WSTrust13;
                message = this.trust13ResponseSerializer.ReadXml(reader, this.serializationContext);
            }
            else
            {
                // No serializer matched, so the error is built from the reader's current Value and
                // NamespaceURI, and version is never assigned because the method exits by
                // throwing.
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new WSTrustSerializationException(SR.ID2010Format(reader.Value, reader.NamespaceURI)));
            }

            return message;
        }

        public virtual void WriteWsTrustMessage(XmlWriter writer, WSTrustMessage message, TrustVersion version)
        {
            Contract.Requires<ArgumentNullException>(writer != null, "writer");
            Contract.Requires<ArgumentNullException>(message != null, "message");
            // Exact type comparison: a derived type such as IcRequestSecurityTokenResponse matches
            // neither branch and reaches the throw at the end.
            Type messageType = message.GetType();
            if (messageType == typeof(RequestSecurityToken))
            {
                // Only WSTrust13 selects the 1.3-slot serializer; any other version value,
                // WSTrustFeb2005 or otherwise, writes with the 2005 serializer.
                if (version == TrustVersion.WSTrust13)
                {
                    this.trust13RequestSerializer.WriteXml(message as RequestSecurityToken, writer, this.serializationContext);
                }
                else
                {
                    this.trust2005RequestSerializer.WriteXml(message as RequestSecurityToken, writer, this.serializationContext);
                }
            }
            else if (messageType == typeof(RequestSecurityTokenResponse))
            {
                if (version == TrustVersion.WSTrust13)
                {
                    this.trust13ResponseSerializer.WriteXml(message as RequestSecurityTokenResponse, writer, this.serializationContext);
                }
                else
                {
                    this.trust2005ResponseSerializer.WriteXml(message as RequestSecurityTokenResponse, writer, this.serializationContext);
                }
            }
            else
            {
                // The message's full type name goes into the error for the unsupported type.
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new InvalidOperationException(SR.ID2002Format(messageType.FullName)));
            }
        }
    }
}
