namespace Solmeren.IdentityModel.Tokens
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Protocols.WSSecurity;

    /// <summary>
    /// Extends <see cref="UserNameSecurityToken"/> to allow more parameters to be passed to the constructor.
    /// </summary>
    public class SolmerenUserNameSecurityToken : UserNameSecurityToken
    {
        /// <summary>
        /// This field backs ValidFrom. ValidTo is not overridden here and still comes from the base
        /// class.
        /// </summary>
        private DateTime created;

        #region constructors
        /// <summary>
        /// Initializes an instance of <see cref="SolmerenUserNameSecurityToken"/>
        /// </summary>
        /// <param name="userName">User name of the entity.</param>
        /// <param name="password">Password of the entity.</param>
        public SolmerenUserNameSecurityToken(string userName, string password)
            : this(userName, password, PasswordOption.SendPlainText, DateTime.UtcNow, new Nonce(16))
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="SolmerenUserNameSecurityToken"/>
        /// </summary>
        /// <param name="userName">User name of the entity.</param>
        /// <param name="password">Password of the entity.</param>
        /// <param name="options">Password options to use when the security token is serialized.</param>
        /// <param name="created">Time the token was created.</param>
        /// <param name="nonce">Nonce to use if the password option specifies <see cref="PasswordOption.SendHashed"/>.</param>
        public SolmerenUserNameSecurityToken(string userName, string password, PasswordOption options, DateTime created, Nonce nonce)
            : base(userName, password)
        {
            // Values are stored as given. A null nonce is not checked, and a created time that is
            // not UTC is not converted. The shorter constructors pass SendPlainText and
            // DateTime.UtcNow.
            this.Nonce = nonce;
            this.PasswordOption = options;
            this.created = created;
        }

        /// <summary>
        /// Initializes an instance of <see cref="SolmerenUserNameSecurityToken"/>
        /// </summary>
        /// <param name="userName">User name of the entity.</param>
        /// <param name="password">Password of the entity.</param>
        /// <param name="id">Unique Id that is associated with the token.</param>
        public SolmerenUserNameSecurityToken(string userName, string password, string id)
            : this(userName, password, id, PasswordOption.SendPlainText, DateTime.UtcNow, new Nonce(16))
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="SolmerenUserNameSecurityToken"/>
        /// </summary>
        /// <param name="userName">User name of the entity.</param>
        /// <param name="password">Password of the entity.</param>
        /// <param name="id">Unique Id that is associated with the token.</param>
        /// <param name="options">Password options to use when the security token is serialized.</param>
        /// <param name="created">Time the token was created.</param>
        /// <param name="nonce">Nonce to use if the password option specifies <see cref="PasswordOption.SendHashed"/>.</param>
        public SolmerenUserNameSecurityToken(string userName, string password, string id, PasswordOption options, DateTime created, Nonce nonce)
            : base(userName, password, id)
        {
            // These are the same assignments as in the constructor without an id. Keep the two in
            // step, because ValidFrom, Nonce and PasswordOption depend on them.
            this.Nonce = nonce;
            this.PasswordOption = options;
            this.created = created;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the nonce associated with the token
        /// </summary>
        public Nonce Nonce { get; internal set; }

        /// <summary>
        /// Gets the password option to use when the security token is serialized.
        /// </summary>
        public PasswordOption PasswordOption { get; private set; }

        /// <summary>
        /// Indicates when the security token becomes valid. 
        /// </summary>
        public override DateTime ValidFrom
        {
            // Reports the supplied creation time instead of the time of construction. A token
            // given an earlier created value is therefore valid from that earlier moment.
            get { return this.created; }
        }
        #endregion
    }
}
