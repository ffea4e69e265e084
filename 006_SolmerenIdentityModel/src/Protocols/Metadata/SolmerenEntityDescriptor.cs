namespace Solmeren.IdentityModel.Protocols.Metadata
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Selectors;
    using Microsoft.IdentityModel.Protocols.WSFederation.Metadata;
    using System.Collections.ObjectModel;
    using Microsoft.IdentityModel.Tokens.Saml2;
    using System.Diagnostics.Contracts;
    using System.Diagnostics.CodeAnalysis;


    /// <summary>
    /// Represents an entity descriptor with supported algorithms and entity attributes
    /// </summary>
    public class SolmerenEntityDescriptor : EntityDescriptor
    {
        /// <summary>
        /// These collections are created once and never replaced, so the getters below never return
        /// null. Callers fill them by adding items.
        /// </summary>
        private readonly Collection<SigningMethod> signingMethods = new Collection<SigningMethod>();

        private readonly Collection<DigestMethod> digestMethods = new Collection<DigestMethod>();

        private readonly Collection<Saml2Attribute> entityAttributes = new Collection<Saml2Attribute>();

        /// <summary>
        /// Leaves the entity id null. The serializer creates descriptors this way and then fills
        /// them from XML.
        /// </summary>
        public SolmerenEntityDescriptor()
            : this((EntityId)null)
        {
        }

        public SolmerenEntityDescriptor(EntityId entityId)
            : base(entityId)
        {
        }

        /// <summary>
        /// Gets or sets validity end for this identity provider. Corresponds to validUntil attribute
        /// if <see cref="EntityDescriptor"/> element
        /// </summary>
        public DateTime? ValidUntil { get; set; }

        /// <summary>
        /// Gets or sets cache duration attribute of the <see cref="EntityDescriptor"/> element.
        /// </summary>
        public TimeSpan? CacheDuration { get; set; }

        /// <summary>
        /// Gets the signging methods that the entity understands.
        /// </summary>
        public ICollection<SigningMethod> SigningMethods
        {
            get
            {
                Contract.Ensures(Contract.Result<ICollection<SigningMethod>>() != null);
                return this.signingMethods;
            }
        }

        /// <summary>
        /// Gets the digest methods that the entity understands
        /// </summary>
        public ICollection<DigestMethod> DigestMethods
        {
            get
            {
                Contract.Ensures(Contract.Result<ICollection<DigestMethod>>() != null);
                return this.digestMethods;
            }
        }

        /// <summary>
        /// Gets the entity atributes of this entity descriptor
        /// </summary>
        public ICollection<Saml2Attribute> EntityAttributes
        {
            get
            {
                Contract.Ensures(Contract.Result<ICollection<Saml2Attribute>>() != null);
                return this.entityAttributes;
            }
        }
    }
}
