/*
 * Empty subclass kept under the old name; using it compiles with an obsolete warning.
 */
using System;
using Solmeren.IdentityModel.Service.FederationMetadata;

namespace Solmeren.IdentityModel.Web
{
    [Obsolete("Moved to Solmeren.IdentityModel.Service.FederationMetadata.FederationMetadataHandler", false)]
    public class MetadataGenerator : FederationMetadataHandler { }
}
