// Namespaces that files import but that hold no type of this assembly. Declaring them keeps those
// imports valid; none of them is used to qualify a name.
namespace Solmeren.IdentityModel.Common { }
namespace Solmeren.IdentityModel.Diagnostics { }
namespace Solmeren.IdentityModel.Messaging { }
namespace Solmeren.IdentityModel.Properties { }
namespace Solmeren.IdentityModel.Utilities { }
namespace Solmeren.IdentityModel.Web.Http { }
namespace Solmeren.IdentityModel.Http.Channels { }
namespace Solmeren.IdentityModel.Protocols.Soap { }
namespace Solmeren.IdentityModel.Protocols.XmlSignature { }
namespace Solmeren.IdentityModel.Protocols.WSTrust.Trust { }
namespace Solmeren.IdentityModel.Protocols.WSTrust.ContractImplementations { }
