using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.IO;
using System.Text;
using System.Security.Permissions;
using System.Diagnostics.Contracts;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    /// <summary>
    /// Base SAML 2.0 Protocol-related exceptions from which other, more specialized SAML 2.0
    /// protocol exceptions may be derived.
    /// </summary>
    public abstract class Saml2Exception : Exception
    {
        /// <summary>
        /// The protocol status conveyed along with the exception.
        /// </summary>
        private Saml2Status status;

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2Exception "/> class.
        /// </summary>
        public Saml2Exception() : this(new Saml2Status(Saml2Constants.StatusCodes.Responder))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2Exception "/> class.
        /// </summary>
        /// <param name="message">The message to include with the exception.</param>
        public Saml2Exception(string message) :
            this(new Saml2Status(Saml2Constants.StatusCodes.Responder), message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2Exception "/> class.
        /// </summary>
        /// <param name="message">The message to include with the exception.</param>
        /// <param name="inner">
        /// The exception thrown which is the cause of this exception.
        /// </param>
        public Saml2Exception(string message, Exception inner) :
            this(new Saml2Status(Saml2Constants.StatusCodes.Responder), message, inner)
        { }

        /// <summary>
        /// Leaves the base message at its default and records only the protocol status that is sent
        /// back to the requester.
        /// </summary>
        internal Saml2Exception(Saml2Status status)
        {
            this.status = status;
        }

        /// <summary>
        /// The status is kept apart from the message, so the message text never alters the status
        /// the protocol reports.
        /// </summary>
        internal Saml2Exception(Saml2Status status, string message) :
            base(message)
        {
            this.status = status;
        }

        /// <summary>
        /// Keeps the inner exception as the cause while the status still decides the protocol
        /// response.
        /// </summary>
        internal Saml2Exception(Saml2Status status, string message, Exception inner) :
            base(message, inner)
        {
            this.status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml2Exception"/> class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected Saml2Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
            // The base constructor has already run by now, so this check only guards the status
            // read below.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // read out the status
            string s = info.GetString("status");

            // An empty string stands for a null status, as GetObjectData writes it; the status is
            // then left null, not parsed.
            if (!string.IsNullOrEmpty(s))
            {
                // The status goes round trip as a serialized XML string, so the reader parses the
                // same form the writer produced.
                using (XmlReader reader = XmlReader.Create(new StringReader(s)))
                {
                    Saml2StatusAdapter adapter = new Saml2StatusAdapter();
                    this.status = adapter.ReadStatusFromReader(reader);
                }
            }
        }

        /// <summary>
        /// Gets the status conveyed along with the exception.
        /// </summary>
        internal Saml2Status Status
        {
            // Null only when a null status reached a constructor or an empty status string was
            // deserialized.
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo">SerializationInfo</see> with information about the exception.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo">SerializationInfo</see> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext">StreamingContext</see> that contains contextual information about the source or destination.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The <paramref name="info"/> parameter is a null reference.
        /// </exception>
        /// <PermissionSet>
        ///   <IPermission
        ///     class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral,
        ///            PublicKeyToken=b77a5c561934e089"
        ///     version="1"
        ///     PathDiscovery="*AllFiles*"/>
        ///   <IPermission
        ///     class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral,
        ///            PublicKeyToken=b77a5c561934e089"
        ///     version="1"
        ///     Flags="SerializationFormatter"
        ///   />
        ///   <IPermission
        ///     class="System.Security.Permissions.EnvironmentPermission, mscorlib, Version=2.0.0.0, Culture=neutral,
        ///            PublicKeyToken=b77a5c561934e089"
        ///     version="1"
        ///     Unrestricted="true"/>
        /// </PermissionSet>
        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Code Contracts precondition; the Assume below restates it for the static checker
            // after the base call.
            Contract.Requires(info != null, "info != null");

            // The base call writes the message and inner exception first; the status entry is
            // added afterwards under its own key.
            base.GetObjectData(info, context);

            Contract.Assume(info != null, "info != null");

            // write out the status
            if (this.status != null)
            {
                // The status is written as SAML XML through the protocol serializer, not as an
                // object graph, so only a string goes into the info.
                Saml2StatusAdapter adapter = new Saml2StatusAdapter();
                StringBuilder builder = new StringBuilder();
                // Disposing the writer flushes it, so the builder is complete only after the using
                // block ends.
                using (XmlWriter writer = XmlWriter.Create(builder))
                {
                    adapter.WriteStatusToWriter(writer, this.status);
                }

                info.AddValue("status", builder.ToString());
            }
            else
            {
                // An entry is always written, even when the status is null, so that
                // GetString("status") in the deserializing constructor finds the key.
                info.AddValue("status", string.Empty);
            }
        }

        /// <summary>
        /// Provides serialization functionality for SAML 2.0 Status types.
        /// </summary>
        private class Saml2StatusAdapter : Saml2ProtocolSerializer
        {
            /// <summary>
            /// Reads out a SAML 2.0 Status.
            /// </summary>
            /// <param name="reader">The <see cref="XmlReader"/> to read from.</param>
            /// <returns>The status that was read.</returns>
            public Saml2Status ReadStatusFromReader(XmlReader reader)
            {
                // Exposes the protected ReadStatus of the base serializer to the enclosing
                // exception.
                return base.ReadStatus(reader);
            }

            /// <summary>
            /// Writes out a SAML 2.0 Status.
            /// </summary>
            /// <param name="writer">The <see cref="XmlWriter"/> to write to.</param>
            /// <param name="data">The status to write out.</param>
            public void WriteStatusToWriter(XmlWriter writer, Saml2Status data)
            {
                // Exposes the protected WriteStatus; the output must stay readable by
                // ReadStatusFromReader.
                base.WriteStatus(writer, data);
            }
        }
    }
}
