// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): Scope, the relying party a token is issued for.
namespace Microsoft.IdentityModel.SecurityTokenService
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens;

    public class Scope
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Scope()
            : this(null)
        {
        }

        public Scope(string appliesToAddress)
            : this(appliesToAddress, null, null)
        {
        }

        public Scope(string appliesToAddress, SigningCredentials signingCredentials)
            : this(appliesToAddress, signingCredentials, null)
        {
        }

        public Scope(string appliesToAddress, SigningCredentials signingCredentials, EncryptingCredentials encryptingCredentials)
        {
            this.AppliesToAddress = appliesToAddress;
            this.SigningCredentials = signingCredentials;
            this.EncryptingCredentials = encryptingCredentials;
            this.SymmetricKeyEncryptionRequired = true;
            this.TokenEncryptionRequired = true;
        }

        public string AppliesToAddress { get; set; }
        public EncryptingCredentials EncryptingCredentials { get; set; }
        public Dictionary<string, object> Properties { get { return this.properties; } }
        public string ReplyToAddress { get; set; }
        public SigningCredentials SigningCredentials { get; set; }
        public bool SymmetricKeyEncryptionRequired { get; set; }
        public bool TokenEncryptionRequired { get; set; }
    }
}
