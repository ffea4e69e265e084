/*
 * Holds a one-time password and its metadata as a security token that has no keys and is valid
 * from its creation time with no end. The shorter constructors chain to the full one and fill in a
 * new GUID id, the current UTC time, an exact timestamp and a new Nonce(16).
 */
namespace Solmeren.IdentityModel.Tokens
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Protocols.WSSecurity;
    using System.Diagnostics.CodeAnalysis;

    public class OneTimePasswordSecurityToken : SecurityToken
    {
        private string id;
        private DateTime created;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneTimePasswordSecurityToken"/> class.
        /// </summary>
        /// <param name="oneTimePassword">The one time password.</param>
        public OneTimePasswordSecurityToken(string oneTimePassword)
            : this(oneTimePassword, Guid.NewGuid().ToString())
        {
        }
        
        public OneTimePasswordSecurityToken(string oneTimePassword, string id)
            : this(oneTimePassword, id, DateTime.UtcNow, false, new Nonce(16))
        {
        }

        /// <summary>
        /// Rejects a null or empty password; id and nonce are stored as given, without checks.
        /// </summary>
        public OneTimePasswordSecurityToken(string oneTimePassword, string id, DateTime timestamp, bool timestampApproximate, Nonce nonce)
        {
            Requires.NotNull(oneTimePassword, "oneTimePassword");
            Requires.NotEmpty(oneTimePassword, "oneTimePassword");
            this.id = id;
            this.OTP = oneTimePassword;
            this.Nonce = nonce;
            this.created = timestamp;
            this.TimestampApproximate = timestampApproximate;
        }

        public string User { get; set; }
        
        public byte[] KeyId { get; set; }

        public string Algorithm { get; set; }

        /// <summary>
        /// After construction, OTP and Nonce can be changed only from within this assembly.
        /// </summary>
        public string OTP { get; internal set; }

        public Nonce Nonce { get; internal set; }

        public uint Counter { get; set; }

        public byte[] State { get; set; }

        public string PIN { get; set; }

        public string ServiceId { get; set; }

        public bool TimestampApproximate { get; private set; }

        public override string Id
        {
            get { return this.id; }
        }
        
        public override DateTime ValidFrom
        {
            get { return this.created; }
        }

        /// <summary>
        /// DateTime.MaxValue means the token sets no end to its own validity window.
        /// </summary>
        public override DateTime ValidTo
        {
            get { return DateTime.MaxValue; }
        }

        /// <summary>
        /// Builds a new empty read-only list on each call, because the token holds no key material.
        /// </summary>
        public override ReadOnlyCollection<SecurityKey> SecurityKeys
        {
            get { return new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>()); }
        }
    }
}
